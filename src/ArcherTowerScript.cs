/*
 * Sets an archer tower's stats for its current level and fills the shared upgrade panel either
 * with the next level's cost or, at the top level, with a view that offers no upgrade.
 */
using UnityEngine;

public class ArcherTowerScript : MilitaryBuildingScript
{

	protected override void InitValues()
	{
		base.InitValues();

		// Each array holds one value per level and is read with CurrentLevel - 1, so CurrentLevel
		// must be 1 to 3; at level 2, for example, MaxHp becomes 600 and AttackPower 15.
		int[] hp = { 450, 600, 750 };
		int[] damage = { 10, 15, 20 };
		int[] rate = { 3, 3, 3 };

		MaxLevel = 3;
		MaxHp = hp[CurrentLevel - 1];
		AttackPower = damage[CurrentLevel - 1];
		AttackRate = rate[CurrentLevel - 1];

		UpgradeCosts = new[]
		{
			new BuildingCosts(500, 0, 30),
			new BuildingCosts(1000, 0, 30),
			new BuildingCosts(2000, 0, 30)
		};
	}

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.Instance.PlayClick();
        int resource = 0;
        Sprite costSprite = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            // UpgradeCosts[CurrentLevel] is the cost of reaching the next level, so level 1 reads
            // the second entry. The panel shows one resource: gold when Food is zero, Food
            // otherwise.
            if (UpgradeCosts[CurrentLevel].Food == 0)
            {
                resource = UpgradeCosts[CurrentLevel].Gold;
                costSprite = Resources.Load<Sprite>("art/gold");
            }
            else
            {
                resource = UpgradeCosts[CurrentLevel].Food;
                costSprite = Resources.Load<Sprite>("art/food");
            }
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Archer tower",
                BuildingImages[CurrentLevel - 1], MaxHp, "Archers at the top of tower – perfect defense strategy!",
                CurrentLevel, this, "The damage increases with level ups.",
                (int)UpgradeCosts[CurrentLevel].Time, resource, costSprite, 0, null);
        }
        else
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Archer tower",
                BuildingImages[CurrentLevel - 1], MaxHp, "Archers at the top of tower – perfect defense strategy!",
                CurrentLevel, null, string.Empty, 0, 0, null, 0, null);
    }
}
