/*
 * A background click during the build-panel state plays a click sound and hides every building
 * panel, returning the UI to the game state.
 */
using UnityEngine;

public class BackgroundScript : MonoBehaviour {

    void OnMouseDown()
    {
        if (UiManagerScript.Instance.CurrentState == UiManagerScript.State.BuildPanel)
        {
            SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);
            UiManagerScript.Instance.HideAllBuildingPanels(UiManagerScript.State.Game);
        }
    }
}
