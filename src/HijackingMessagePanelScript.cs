/*
 * Popup showing the gold and food amounts passed to InitHijackingMessage; its close button hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HijackingMessagePanelScript : MonoBehaviour
{
    public Button CloseButton;
    public Text GoldText;
    public Text FoodText;

    void Start()
    {
        CloseButton.onClick.AddListener(OnCloseClick);
    }

    public void InitHijackingMessage(int gold, int food)
    {
        GoldText.text = gold.ToString();
        FoodText.text = food.ToString();
    }
    
    public void OnCloseClick()
    {
        this.gameObject.SetActive(false);
    }
}
