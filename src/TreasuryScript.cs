/*
 * Gold storage building that registers itself with the game manager on Awake. It mirrors the
 * current gold and publishes its level's capacity as the gold cap. InitUpgradePanel prices the
 * next level in gold when that level's food cost is zero, and in food otherwise. At the maximum
 * level it shows only the description.
 */
using UnityEngine;

public class TreasuryScript : StorageBuildingScript
{
    protected override void Awake()
    {
        base.Awake();
        GameManagerScript.Instance.Treasury = this;
    }

    protected override void InitValues()
    {
        base.InitValues();

        // Entry CurrentLevel prices the next upgrade. Entry 0 is never read here, because levels
        // start at 1 and the read needs CurrentLevel < MaxLevel.
        UpgradeCosts = new[]
                           {
                               new BuildingCosts(0, 0, 0),
                               new BuildingCosts(0, 400, 60),
                               new BuildingCosts(0, 1000, 1800)
                           };
        ResourcesCount = GameManagerScript.Instance.CurrentGoldCount;
        // The cap follows the current level, for example 15000 gold at level 2.
        GameManagerScript.Instance.MaxGoldCount = Capacity;

    }
    public void ShowUpgradePanel()
    {
        // The panel is shown first and then filled with this treasury's data.
        UiManagerScript.Instance.ShowUpgradePanel();
        InitUpgradePanel();
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.Instance.PlayClick();

        var price = 0;
        var priceIco = new Sprite();

        // At the maximum level, only the descriptive overload runs, with no cost, time or
        // next-level text.
        if (CurrentLevel < MaxLevel)
        {
            if (UpgradeCosts[CurrentLevel].Food == 0)
            {
                price = UpgradeCosts[CurrentLevel].Gold;
                priceIco = Resources.Load<Sprite>("art/gold");
            }
            else
            {
                price = UpgradeCosts[CurrentLevel].Food;
                priceIco = Resources.Load<Sprite>("art/food");
            }
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().
                InitPanel
                ("Treasury",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "A strict account of the gold is the treasury duty.",
                CurrentLevel,
                this,
                "Treasury will be able 10000 units of gold on the 3rd level.",
                (int)UpgradeCosts[CurrentLevel].Time,
                price,
                priceIco);
        }
        else
        {
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().
                InitPanel
                ("Treasury",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "A strict account of the gold is the treasury duty.",
                CurrentLevel);
        }
    }
}
