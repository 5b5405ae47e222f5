/*
 * Has the map manager set up the map each time this object is enabled.
 */
using UnityEngine;

public class MapScript : MonoBehaviour
{
    private void OnEnable()
    {
        MapManagerScript.Instance.InitMap();
    }
}
