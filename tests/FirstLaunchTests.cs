/*
 * Checks a fresh start: the default village's buildings, 1750 food and gold under 5000 caps, level
 * 1, an empty army and the first daily bonus of 500 gold with 1000 food next. It then checks that
 * quitting writes both the village and the profile save files.
 */
using System.IO;
using Xunit;

public class FirstLaunchTests : GameTest
{
    [Fact]
    public void FirstLaunchShowsTheDefaultVillageResourcesAndDailyBonus()
    {
        var screen = Run("show");

        foreach (var building in new[] { "Castle", "Windmill", "Mine", "Treasury", "Garner" })
            Assert.Contains(building + "(Clone) pos=", screen);
        Assert.Contains("Castle(Clone)/Part1 sprite=castle01_1", screen);
        Assert.Contains("FoodLabel text=\"1750\"", screen);
        Assert.Contains("GoldLabel text=\"1750\"", screen);
        Assert.Contains("ArmyLabel text=\"0\"", screen);
        Assert.Contains("LevelLabel text=\"1\"", screen);
        Assert.Equal(5000, GameManagerScript.Instance.MaxFoodCount);
        Assert.Equal(5000, GameManagerScript.Instance.MaxGoldCount);
        Assert.Contains("DailyBonusPanel/Gold text=\"500\"", screen);
        Assert.Contains("NextPanel/NextFood text=\"1000\"", screen);

        Assert.DoesNotContain("DailyBonusPanel", Run("tap Canvas/DailyBonusPanel/CloseButton", "show Canvas"));
        // The files are written on quit, so they are checked only after it.
        Run("quit");
        Assert.True(File.Exists(Path.Combine(DataDir, "SavedData.xml")));
        Assert.True(File.Exists(Path.Combine(DataDir, "Profile.xml")));
    }
}
