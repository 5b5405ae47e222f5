/*
 * Three-level military tower whose HP, attack power and attack rate match the Wizard tower cards
 * built in the battle panel: 1000, 1300 or 1700 HP, and 20, 40 or 50 attack at rate 5.
 * InitUpgradePanel fills the shared upgrade panel under the title Magic tower. It prices the next
 * level in gold when that level's food cost is zero, and in food otherwise. At level 3 it shows
 * only the description.
 */
using UnityEngine;

public class WizardTowerScript : MilitaryBuildingScript
{

    protected override void InitValues()
    {
        base.InitValues();

        // The arrays are indexed by CurrentLevel - 1. The rate is 5 at every level, so attack
        // times rate gives 100, 200 or 250 damage per second.
        var maxHplvl = new[] { 1000, 1300, 1700 };
        var dmgLvl = new[] { 20, 40, 50 };
        var attackRateBylvl = new[] { 5, 5, 5 };


        MaxLevel = 3;
        MaxHp = maxHplvl[CurrentLevel - 1];
        AttackPower = dmgLvl[CurrentLevel - 1];
        AttackRate = attackRateBylvl[CurrentLevel - 1];

        // Each cost is gold, food, then build time in seconds, so 15*60 is fifteen minutes; entry
        // [CurrentLevel] is the next upgrade.
        UpgradeCosts = new[]
                           {
                               new BuildingCosts(10000, 0, 15*60),
                               new BuildingCosts(20000, 0, 15*60),
                               new BuildingCosts(35000, 0, 30*60)
                           };
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.Instance.PlayClick();

        var price = 0;
        var priceIco = new Sprite();

        // Entry CurrentLevel is read only below level 3, which keeps it inside the three-entry
        // array. At level 1 the next upgrade costs 20000 gold and takes 15 minutes.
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
                ("Magic tower",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "Magic is a power which destroys everything instantly.",
                CurrentLevel,
                this,
                "The damage increases with level ups.",
                (int)UpgradeCosts[CurrentLevel].Time,
                price,
                priceIco);
        }
        else
        {
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().
                InitPanel
                ("Magic tower",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "Magic is a power which destroys everything instantly.",
                CurrentLevel);
        }
    }
}
