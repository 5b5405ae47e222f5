/*
 * Daily-bonus popup: InitDailyBonusPanel writes today's and the next gold and food amounts, and
 * the close button hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPanelScript : MonoBehaviour
{
    public Button CloseButton;
    public Text CurrentGold;
    public Text CurrentFood;
    public Text NextGold;
    public Text NextFood;
    public GameObject NextPanel;

    void Start()
    {
        CloseButton.onClick.AddListener(OnCloseClick);
    }

    public void InitDailyBonusPanel(int gold, int food, int nextGold = 0, int nextFood = 0)
    {
        CurrentGold.text = gold.ToString();
        CurrentFood.text = food.ToString();
        NextGold.text = nextGold.ToString();
        NextFood.text = nextFood.ToString();
        // The next-bonus section is hidden only when both next amounts are zero.
        NextPanel.SetActive(!(nextGold == 0 && nextFood == 0));
    }

    public void OnCloseClick()
    {
        this.gameObject.SetActive(false);
    }
}
