/*
 * Makes the barn the game's single registered food storage, syncs its stored amount with the
 * player's food, and sets the food limit from its capacity. It can open its own upgrade panel
 * directly, with the next level's cost or a max-level view.
 */
using UnityEngine;

public class GarnerScript : StorageBuildingScript
{
    protected override void Awake()
    {
        base.Awake();
        // Registered in Awake, before any Start runs, so the game manager can reach the barn from
        // other objects' Start.
        GameManagerScript.Instance.Garner = this;
    }

    protected override void InitValues()
    {
        base.InitValues();
        UpgradeCosts = new[]
        {
            new BuildingCosts(0, 0, 0),
            new BuildingCosts(400, 0, 60),
            new BuildingCosts(1000, 0, 1800)
        };
        // Mirrors the player's current food, and the food cap follows Capacity as it stands after
        // the base InitValues.
        ResourcesCount = GameManagerScript.Instance.CurrentFoodCount;
        GameManagerScript.Instance.MaxFoodCount = Capacity;
    }

    /// <summary>
    /// Opens the upgrade panel without hiding BuildingPanel, unlike OnUpgradeClick.
    /// </summary>
    public void ShowUpgradePanel()
    {
        UiManagerScript.Instance.ShowUpgradePanel();
        InitUpgradePanel();
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();

        SoundManagerScript.Instance.PlayClick();

        var cost = 0;
        Sprite buildingIcon = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            // The upgrade costs hold only gold, so the gold branch is the one taken, for example
            // 1000 gold at level 2.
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
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Barn",
                BuildingImages[CurrentLevel - 1], MaxHp, "Good governor will always stock up for the future.", CurrentLevel, this,
                "Barn will hold 10000 units of food on the 3rd level.", (int)UpgradeCosts[CurrentLevel].Time, cost, buildingIcon);
        }
        else
        {
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Barn",
                BuildingImages[CurrentLevel - 1], MaxHp, "Good governor will always stock up for the future.", CurrentLevel);
        }
    }
}
