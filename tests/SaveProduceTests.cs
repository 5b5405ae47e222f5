/*
 * Save and production tests check that a quit and return rebuild the village, and that time away
 * moves building timers, production and training on. They also cover how windmill and mine stock
 * fills, how harvest and automatic harvest move it into the stores, and the 5000 store caps.
 * Building<T> finds the one building of a type in the game manager, and the tests set its
 * ResourcesCount directly to reach edge cases without long waits.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class SaveProduceTests : GameTest
{
    private static T Building<T>() where T : BuildingBaseScript
    {
        // Single throws unless exactly one building of type T exists.
        return GameManagerScript.Instance.Buildings.OfType<T>().Single();
    }

    [Fact]
    public void SaveAndReturnRestoresTheVillageAndGoesOnBuilding()
    {
        // The windmill upgrade finishes within the 31 s; the archer tower then has 5 s of building
        // done before the quit.
        Run("tap Canvas/DailyBonusPanel/CloseButton",
            "tap Windmill(Clone)", "tap Windmill(Clone)/BuildingPanel/UpgradeButton",
            "tap Canvas/UpgradePanel/BottomPanel/UpgradeButton", "wait 31",
            "tap Canvas/BottomPanel/BuildButton", "tap Canvas/BuildPanel/ScrollView/Content/ArcherTowerButton",
            "drag ArcherTowerBuild(Clone) 700 300", "tap ArcherTowerBuild(Clone)/BuildButton", "wait 5");
        // 300 exp passes level 1's 250, so level 2 is expected after return.
        GameManagerScript.Instance.AddReward(0, 0, 300);
        var cell = Building<ArcherTowerScript>().GridCellOrdinalNumber;

        ReturnAfter(TimeSpan.FromSeconds(10));
        Assert.True(File.Exists(Path.Combine(DataDir, "SavedData.xml")));
        var screen = Run("show");
        Assert.Contains("ArcherTower(Clone) pos=(0.64,13.12)", screen);
        Assert.Contains("ArcherTower(Clone)/TimerIndicator", screen);
        // The finished upgrade survives the reload as the level-2 windmill sprite.
        Assert.Contains("Windmill(Clone)/Part1 sprite=mill02_1", screen);
        Assert.Contains("Castle(Clone)/Part1 sprite=castle01_1", screen);
        Assert.Contains("FoodLabel text=\"1750\"", screen);
        Assert.Contains("GoldLabel text=\"1050\"", screen);
        Assert.Contains("LevelLabel text=\"2\"", screen);
        Assert.Equal(300, GameManagerScript.Instance.CurrentExp);
        // The tower comes back on the same grid cell and at the same level.
        Assert.Equal(cell, Building<ArcherTowerScript>().GridCellOrdinalNumber);
        Assert.Equal(1, Building<ArcherTowerScript>().CurrentLevel);

        // 25 s were left at the quit; 10 s away leaves about 15.
        Assert.DoesNotContain("sound: Upgrade", Run("wait 12"));
        Assert.Contains("sound: Upgrade", Run("wait 4"));
        // Once built, the tower's timer indicator is gone.
        Assert.DoesNotContain("TimerIndicator", Run("show ArcherTower(Clone)"));
    }

    [Fact]
    public void ProducersFillPromptHarvestAndHarvestThemselvesWhenFull()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton", "wait 700");
        // At 700 s neither producer holds enough to offer a harvest.
        Assert.DoesNotContain("HarvestPanel", Run("show Windmill(Clone)", "show Mine(Clone)"));

        // A tenth of 1000 per two hours: 100 after 720 s.
        var screen = Run("wait 30", "show Windmill(Clone)", "show Mine(Clone)");
        Assert.Contains("Windmill(Clone)/HarvestPanel/HarvestButton image=food [tap]", screen);
        Assert.Contains("Mine(Clone)/HarvestPanel/HarvestButton image=gold [tap]", screen);

        screen = Run("tap Windmill(Clone)/HarvestPanel/HarvestButton", "tap Mine(Clone)/HarvestPanel/HarvestButton",
            "show");
        // About 730 s of output is 101 of each, added to the starting 1750.
        Assert.Contains("FoodLabel text=\"1851\"", screen);
        Assert.Contains("GoldLabel text=\"1851\"", screen);
        Assert.DoesNotContain("HarvestPanel", screen);
        // A harvest empties the windmill to under one unit.
        Assert.True(Building<WindmillScript>().ResourcesCount < 1);

        // Under construction nothing is made.
        Run("tap Mine(Clone)", "tap Mine(Clone)/BuildingPanel/UpgradeButton",
            "tap Canvas/UpgradePanel/BottomPanel/UpgradeButton", "wait 29");
        Assert.True(Building<MineScript>().ResourcesCount < 0.1f);

        // A full windmill moves its stock into food by itself.
        Building<WindmillScript>().ResourcesCount = 999.9f;
        screen = Run("wait 1", "show");
        Assert.Contains("FoodLabel text=\"2651\"", screen);
        Assert.True(Building<WindmillScript>().ResourcesCount < 1);
    }

    [Fact]
    public void OfflineOutputComesInWholeLoadsUpToTheCap()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton");

        // 5 h make 2500 of each: two loads of 1000 are added, 500 stays in the building.
        ReturnAfter(TimeSpan.FromHours(5));
        var screen = Run("show");
        Assert.Contains("FoodLabel text=\"3750\"", screen);
        Assert.Contains("GoldLabel text=\"3750\"", screen);
        // The cast drops any fraction of the stock left in the building.
        Assert.Equal(500, (int)Building<WindmillScript>().ResourcesCount);
        Assert.Equal(500, (int)Building<MineScript>().ResourcesCount);
        Assert.Contains("Windmill(Clone)/HarvestPanel", screen);

        // 10 h more make 5000: five loads overflow the 5000 cap; the building keeps at most a load.
        ReturnAfter(TimeSpan.FromHours(10));
        screen = Run("show");
        // The loads beyond the 5000 cap are lost; each building is left holding one full load.
        Assert.Contains("FoodLabel text=\"5000\"", screen);
        Assert.Contains("GoldLabel text=\"5000\"", screen);
        Assert.Equal(1000, Building<WindmillScript>().ResourcesCount);
        Assert.Equal(1000, Building<MineScript>().ResourcesCount);

        // A month away makes more than an int holds before the division; the buildings still fill.
        Building<WindmillScript>().ResourcesCount = 0;
        Building<MineScript>().ResourcesCount = 0;
        ReturnAfter(TimeSpan.FromDays(30));
        // The buildings reach exactly one load each; nothing wraps to a negative amount.
        Assert.Equal(1000, Building<WindmillScript>().ResourcesCount);
        Assert.Equal(1000, Building<MineScript>().ResourcesCount);
    }

    [Fact]
    public void HarvestStopsAtTheCapAndKeepsTheRest()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton");
        // Room left is 100 food and 200 gold, so a 300 harvest leaves 200 in the windmill and 100
        // in the mine.
        GameManagerScript.Instance.CurrentFoodCount = 4900;
        GameManagerScript.Instance.CurrentGoldCount = 4800;
        Building<WindmillScript>().ResourcesCount = 300;
        Building<MineScript>().ResourcesCount = 300;

        var screen = Run("wait 0.1", "tap Windmill(Clone)/HarvestPanel/HarvestButton",
            "tap Mine(Clone)/HarvestPanel/HarvestButton", "show");
        Assert.Contains("FoodLabel text=\"5000\"", screen);
        Assert.Contains("GoldLabel text=\"5000\"", screen);
        Assert.Equal(200, (int)Building<WindmillScript>().ResourcesCount);
        Assert.Equal(100, (int)Building<MineScript>().ResourcesCount);
    }
}
