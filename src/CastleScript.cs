/*
 * Sets the castle's ten levels of hit points and upgrade costs, and ties the game's limits on
 * towers, windmills and mines to the castle's level. It also fills the upgrade panel with the next
 * level's price or a max-level view.
 */
using UnityEngine;

public class CastleScript : BuildingBaseScript
{
    protected override void InitValues()
    {
        base.InitValues();
        MaxLevel = 10;
        // Hit points grow by 100 per level; for example, level 3 gives 2000 + 200 = 2200.
        MaxHp = 2000 + 100 * (CurrentLevel - 1);
        UpgradeCosts = new[]
        {
            new BuildingCosts(0, 0, 0),
            new BuildingCosts(2000, 0, 10),
            new BuildingCosts(4000, 0, 600),
            new BuildingCosts(6000, 0, 900),
            new BuildingCosts(9000, 0, 1200),
            new BuildingCosts(12000, 0, 1800),
            new BuildingCosts(15000, 0, 2400),
            new BuildingCosts(20000, 0, 3000),
            new BuildingCosts(25000, 0, 3600),
            new BuildingCosts(35000, 0, 5400)
        };
        // Runs every time InitValues does, including after each upgrade, so each castle level
        // allows one more of each of these building types.
        GameManagerScript.Instance.TowersMaxCount = CurrentLevel;
        GameManagerScript.Instance.WindmillsMaxCount = CurrentLevel;
        GameManagerScript.Instance.MinesMaxCount = CurrentLevel;
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.Instance.PlayClick();

        var cost = 0;
        Sprite buildingIcon = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            // Reads the next level's cost; at level 1 that is 2000 gold and a 10-second timer.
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
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Castle",
                BuildingImages[CurrentLevel - 1], MaxHp, "Castle — heart of the kingdom.", CurrentLevel, this,
                "You will be able to build 1 more windmill and 1 more mine on each level.", (int)UpgradeCosts[CurrentLevel].Time, cost, buildingIcon);
        }
        else
        {
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Castle",
                BuildingImages[CurrentLevel - 1], MaxHp, "Castle — heart of the kingdom.", CurrentLevel);
        }
    }
}
