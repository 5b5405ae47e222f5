/*
 * Defines the cannon tower's three levels of hit points, attack and upgrade costs, and fills the
 * shared upgrade panel with its next-level gold or food cost and time, or with a max-level view.
 */
using UnityEngine;

public class CannonTowerScript : MilitaryBuildingScript
{
    protected override void InitValues()
    {
        base.InitValues();
        // Every array is indexed by CurrentLevel − 1, so a level outside 1..3 is out of range.
        var maxHp = new int[] { 700, 900, 1200 };
        var attackPower = new int[] {15, 20, 30};
        var attackRate = new int[] {4, 4, 4};
        MaxLevel = 3;
        MaxHp = maxHp[CurrentLevel - 1];
        AttackPower = attackPower[CurrentLevel - 1];
        AttackRate = attackRate[CurrentLevel - 1];
        UpgradeCosts = new[]
        {
            new BuildingCosts(5000, 0, 300),
            new BuildingCosts(10000, 0, 300),
            new BuildingCosts(15000, 0, 300)
        };
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.Instance.PlayClick();

        var cost = 0;
        Sprite buildingIcon = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            // The next upgrade's cost is UpgradeCosts[CurrentLevel]; a zero food cost shows the
            // gold price. For example, level 1 shows 10000 gold and 300 seconds.
            if (UpgradeCosts[CurrentLevel].Food == 0)
            {
                cost = UpgradeCosts[CurrentLevel].Gold;
                buildingIcon = Resources.Load<Sprite>("art/gold");
            }
            else
            {
                cost = UpgradeCosts[CurrentLevel].Food;
                buildingIcon = Resources.Load<Sprite>("art/food");
            }
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Cannon tower",
                BuildingImages[CurrentLevel - 1], MaxHp,
                "Gunpowder and heavy nuclei – expensive, but effective defense.", CurrentLevel, this,
                "The damage increases with level ups.", (int)UpgradeCosts[CurrentLevel].Time, cost, buildingIcon);
        }
        else
        {
            // At max level the shorter overload gets no cost, time or upgrade target.
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Cannon tower",
                BuildingImages[CurrentLevel - 1], MaxHp,
                "Gunpowder and heavy nuclei – expensive, but effective defense.", CurrentLevel);
        }
    }
}
