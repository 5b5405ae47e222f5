/*
 * Result popup: InitPanel fills the title, message and rewards, showing the experience and profit
 * sections only when they hold nonzero values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanelScript : MonoBehaviour
{
    public Text TitleText;
    public Text WinText;
    public GameObject ProfitContainer;
    public GameObject ExpContainer;
    public Text ExpText;
    public Text FoodText;
    public Text GoldText;
    public Button CloseButton;

	// Use this for initialization
	public void InitPanel (string titleText, string winText, int food = 0, int gold = 0, int exp = 0)
	{
        // Listeners are cleared first so repeated InitPanel calls keep one close handler rather
        // than stacking duplicates.
        CloseButton.onClick.RemoveAllListeners();
        CloseButton.onClick.AddListener(CloseResultPanel);

        TitleText.text = titleText;
        WinText.text = winText;
	    ExpText.text = exp.ToString();

        FoodText.text = food.ToString();
        GoldText.text = gold.ToString();
        ExpContainer.SetActive(exp != 0);
        ProfitContainer.SetActive(food != 0 || gold != 0);
	}

    public void CloseResultPanel()
    {
        gameObject.SetActive(false);
    }

}
