/*
 * Drives the game through Run, inherited from GameTest, which takes tap, wait and show commands
 * and returns text that the asserts search, while resource counts are set and read directly on
 * GameManagerScript.Instance. OpenUpgrade and Upgrade chain those commands so each test walks from
 * tapping a building to its shared upgrade panel. State carries forward inside each test, so later
 * steps rely on levels, resources and buildings left by earlier ones.
 */
using Xunit;

public class UpgradeTests : GameTest
{
    private const string Panel = "Canvas/UpgradePanel";

    /// <summary>
    /// Tapping a building toggles its BuildingPanel, so this helper expects that panel closed
    /// beforehand, or the first tap would hide it.
    /// </summary>
    private string OpenUpgrade(string building)
    {
        return Run("tap " + building, "tap " + building + "/BuildingPanel/UpgradeButton", "show " + Panel);
    }

    /// <summary>
    /// Returns the output of the confirming tap, not the panel dump.
    /// </summary>
    private string Upgrade(string building)
    {
        OpenUpgrade(building);
        return Run("tap " + Panel + "/BottomPanel/UpgradeButton");
    }

    [Fact]
    public void BuildingPanelOpensAndUpgradeRaisesLevelAndEffect()
    {
        var game = GameManagerScript.Instance;
        game.CurrentGoldCount = 4000;
        game.CurrentFoodCount = 4000;
        // The daily bonus panel is closed first and 60 is waited before the building is tapped.
        Run("tap Canvas/DailyBonusPanel/CloseButton", "wait 60", "tap Mine(Clone)");
        Assert.Contains("Mine(Clone)/BuildingPanel/UpgradeButton", Run("show Mine(Clone)"));
        // A second tap on the building, or a tap on Background, closes BuildingPanel again.
        Assert.DoesNotContain("BuildingPanel", Run("tap Mine(Clone)", "show Mine(Clone)"));
        Assert.DoesNotContain("BuildingPanel", Run("tap Mine(Clone)", "tap Background", "show Mine(Clone)"));

        var panel = OpenUpgrade("Mine(Clone)");
        Assert.Contains("Title text=\"Mine\"", panel);
        Assert.Contains("ImagePart(Clone)#3 image=mine01_3", panel);
        Assert.Contains("Hp text=\"5000\"", panel);
        Assert.Contains("Level text=\"1\"", panel);
        Assert.Contains("Description text=\"Gold mining", panel);
        Assert.Contains("NextLevel text=\"You will get 3000", panel);
        Assert.Contains("Time text=\"30s\"", panel);
        Assert.Contains("CostIcon image=food", panel);
        Assert.Contains("Cost text=\"200\"", panel);
        Assert.Contains("Resources/Icon image=gold", panel);
        Assert.Contains("Resources/Count text=\"8\"", panel);

        // The level 2 mine costs 200 food, so 4000 drops to 3800.
        Run("tap " + Panel + "/BottomPanel/UpgradeButton");
        Assert.Equal(3800, game.CurrentFoodCount);
        var mine = Run("show Mine(Clone)");
        Assert.Contains("Part1 sprite=mine02_1", mine);
        // While building, the mine shows its next-level sprite and its collider is disabled.
        Assert.Contains("Mine(Clone) pos=(4.48,15.04) [collider disabled]", mine);
        // Waiting 31 passes the 30s build time shown above, which produces the Upgrade sound.
        Assert.Contains("sound: Upgrade", Run("wait 31"));
        Upgrade("Mine(Clone)");
        // The wait must outlast the second build before the panel is reopened.
        Run("wait 121");
        panel = OpenUpgrade("Mine(Clone)");
        Assert.Contains("Level text=\"3\"", panel);
        Assert.Contains("Resources/Count", panel);
        // At level 3 the panel keeps its header and resources but drops the upgrade footer and
        // next-level text.
        Assert.DoesNotContain("BottomPanel", panel);
        Assert.DoesNotContain("NextLevel", panel);
        Run("tap " + Panel + "/CloseButton");

        Upgrade("Castle(Clone)");
        // The castle upgrade costs 2000 gold, taking 4000 down to 2000.
        Assert.Equal(2000, game.CurrentGoldCount);
        var list = Run("wait 11", "tap Canvas/BottomPanel/BuildButton", "show Canvas/BuildPanel");
        // The 1/2 and 0/2 counts are expected after the castle reaches level 2.
        Assert.Contains("WindmillButton/Count text=\"1/2\"", list);
        Assert.Contains("MineButton/Count text=\"1/2\"", list);
        Assert.Contains("ArcherTowerButton/Count text=\"0/2\"", list);
        Run("tap Canvas/BuildPanel/CloseButton");

        Upgrade("Treasury(Clone)");
        Upgrade("Garner(Clone)");
        Assert.Equal(15000, game.MaxGoldCount);
        Assert.Equal(15000, game.MaxFoodCount);

        BuildBarracks();
        // The barracks sets the army cap to 20, and one upgrade raises it to 30.
        Assert.Equal(20, game.MaxArmyCount);
        Upgrade("Barracks(Clone)");
        Assert.Equal(30, game.MaxArmyCount);
    }

    [Fact]
    public void TopPanelButtonsOpenBarnTreasuryAndHirePanels()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton");
        Assert.Contains("Title text=\"Barn\"", Run("tap Canvas/TopPanel/FoodButton", "show " + Panel));
        Run("tap " + Panel + "/CloseButton");
        Assert.Contains("Title text=\"Treasury\"", Run("tap Canvas/TopPanel/GoldButton", "show " + Panel));
        Run("tap " + Panel + "/CloseButton");
        // Before a barracks exists, the army button leaves HirePanel inactive.
        Assert.Contains("HirePanel is inactive", Run("tap Canvas/TopPanel/ArmyButton", "show Canvas/HirePanel"));

        BuildBarracks();
        Assert.Contains("HirePanel/Knight", Run("tap Canvas/TopPanel/ArmyButton", "show Canvas/HirePanel"));
    }

    [Fact]
    public void UpgradeButtonIsEnabledOnlyWhenTheCostIconsResourceSuffices()
    {
        var game = GameManagerScript.Instance;
        Run("tap Canvas/DailyBonusPanel/CloseButton");

        // Castle level 2 costs 2000 gold.
        game.CurrentGoldCount = 1999;
        var panel = OpenUpgrade("Castle(Clone)");
        Assert.Contains("CostIcon image=gold", panel);
        Assert.Contains("UpgradeButton image=icon_up_time [not interactable]", panel);
        Run("tap " + Panel + "/CloseButton");
        game.CurrentGoldCount = 2000;
        Assert.Contains("UpgradeButton image=icon_up_time [tap]", OpenUpgrade("Castle(Clone)"));
        Run("tap " + Panel + "/CloseButton");

        // Treasury level 2 costs 400 food, whatever the gold.
        game.CurrentFoodCount = 399;
        panel = OpenUpgrade("Treasury(Clone)");
        Assert.Contains("CostIcon image=food", panel);
        Assert.Contains("UpgradeButton image=icon_up_time [not interactable]", panel);
        Run("tap " + Panel + "/CloseButton");
        game.CurrentFoodCount = 400;
        // Gold is zeroed to show that only the food cost gates this upgrade.
        game.CurrentGoldCount = 0;
        Assert.Contains("UpgradeButton image=icon_up_time [tap]", OpenUpgrade("Treasury(Clone)"));
    }
}
