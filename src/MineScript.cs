/*
 * Defines the gold mine's three production levels and food-priced upgrades. It moves stored gold
 * into the player's treasury without passing the gold cap, keeping any overflow in the mine. Gold
 * made while the game was closed is counted in whole loads of Capacity.
 */
using UnityEngine;

public class MineScript : ProducerBuildingScript
{
    protected override void InitValues()
    {
        base.InitValues();
        ProduceByLvl = new[]
        {
            1000,
            1200,
            1500
        };
        MaxLevel = 3;
        MaxHp = 500 + 50 * (CurrentLevel - 1);

        UpgradeCosts = new[]
        {
            new BuildingCosts(1, 100, 10),
            new BuildingCosts(0, 200, 30),
            new BuildingCosts(0, 500, 120)
        };

        // Per-load output and storage capacity are the same value, for example 1200 at level 2.
        ProduceRate = Capacity = ProduceByLvl[CurrentLevel - 1];
    }

    public override void StartBuild()
    {
        base.StartBuild();
        // Counts the mine once, on its first build.
        if (CurrentLevel == 1)
            GameManagerScript.Instance.MinesCurrentCount++;
    }

    public override void SetupAfterLoading()
    {
        base.SetupAfterLoading();
        GameManagerScript.Instance.MinesCurrentCount++;
    }

    public override void HarvestResources()
    {
        base.HarvestResources();
        var newScore = GameManagerScript.Instance.CurrentGoldCount + ResourcesCount;
        // Overflow stays in the mine; for example, gold 9500 with a cap of 10000 and 1000 stored
        // leaves 500 in the mine and the treasury at 10000.
        if (newScore > GameManagerScript.Instance.MaxGoldCount)
        {
            ResourcesCount = newScore - GameManagerScript.Instance.MaxGoldCount;
            GameManagerScript.Instance.CurrentGoldCount = GameManagerScript.Instance.MaxGoldCount;
            CheckResourcesCount();
        }
        else
        {
            GameManagerScript.Instance.CurrentGoldCount += ResourcesCount;
            ResourcesCount = 0;
            ShowHarvestPanel(false);
        }
    }

    protected override void HarvestOfflineProduced(int resourcesCount)
    {
        base.HarvestOfflineProduced(resourcesCount);
        if (resourcesCount <= 0)
            return;
        var total = resourcesCount + (int) ResourcesCount;
        // Integer division; for example, 2500 offline plus 300 stored with Capacity 1000 gives 2
        // loads, adds 2000 gold and keeps 800.
        var fullLoads = total / Capacity;
        var toAdd = fullLoads * ProduceRate;
        var newScore = GameManagerScript.Instance.CurrentGoldCount + toAdd;
        if (newScore <= GameManagerScript.Instance.MaxGoldCount)
        {
            GameManagerScript.Instance.CurrentGoldCount += toAdd;
            ResourcesCount = total - toAdd;
        }
        else
        {
            GameManagerScript.Instance.CurrentGoldCount = GameManagerScript.Instance.MaxGoldCount;
            var rest = newScore - GameManagerScript.Instance.MaxGoldCount;
            // When capped, the leftover is limited to one load; for example, gold 9000 plus 2000
            // with a cap of 10000 leaves 1000 in the mine.
            ResourcesCount = rest >= Capacity ? Capacity : rest;
        }
        CheckResourcesCount();
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Mine);

        var cost = 0;
        Sprite buildingIcon = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            // The mine's upgrades cost food, so the food branch shows, for example, 200 food at
            // level 1.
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
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Mine",
                BuildingImages[CurrentLevel - 1], MaxHp, "Gold mining is an important part of kingdom's economy.", CurrentLevel, this,
                "You will get 3000 units of gold on the 3rd level.", (int)UpgradeCosts[CurrentLevel].Time, cost, buildingIcon, 0, this);
        }
        else
        {
            // At max level the panel still gets this mine as its last argument.
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Mine",
                BuildingImages[CurrentLevel - 1], MaxHp, "Gold mining is an important part of kingdom's economy.", CurrentLevel, null, string.Empty, 0, 0, null, 0, this);
        }
    }
}
