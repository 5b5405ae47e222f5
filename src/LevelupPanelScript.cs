/*
 * Level-up popup: InitLevelupPanel writes the new level number, and the close button hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelupPanelScript : MonoBehaviour
{
    public Text LevelNumber;
    public Button CloseButton;

    void Start()
    {
        CloseButton.onClick.AddListener(OnCloseClick);
    }

    public void InitLevelupPanel(int level)
    {
        LevelNumber.text = level.ToString();
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
