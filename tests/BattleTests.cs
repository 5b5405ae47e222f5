/*
 * Battle tests drive the game through Run, which takes tap, wait, show and swipe commands and
 * returns the text they produce; the asserts read that text. They cover the village list, sending
 * units, the order units pick targets, rewards on a win or a loss, camera swipes and the sounds
 * played. OpenBattle prepares a barracks, adds units directly and opens the map for one village.
 * Row and Hp read the village panel by row index, so the targeting test can watch each building's
 * health. Time passes only through wait commands, so every timed assert rests on how far those
 * waits move the game clock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// U taps the first unit container; U + "#2" reaches the second, since show output numbers
    /// repeated clones with "#n".
    /// </summary>
    const string P = "Canvas/BattlePanel", U = "tap " + P + "/BottomUnitsPanel/UnitContainer(Clone)",
        Attack = "tap " + P + "/BattleButton", Leave = "tap " + P + "/LeaveButton";

    // Units put in through the barracks itself.
    void OpenBattle(int village, params int[] units)
    {
        BuildBarracks();
        // CreateUnit runs once per argument, so OpenBattle(2, 4, 4, 5) gives two units of type 4
        // and one of type 5.
        foreach (var unit in units) GameManagerScript.Instance.Barracks.CreateUnit(unit);
        // CurrentVillage is set before the map opens because it decides which village button is
        // open; buttons count from 1, so village 0 is Village1.
        MApplication.instance.profile.CurrentVillage = village;
        Run("tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village" + (village + 1));
    }

    /// <summary>
    /// Row r is the r-th child of VillagePanel; the targeting test reads a row's activeSelf to know
    /// whether that building still stands.
    /// </summary>
    static GameObject Row(int r) => Commands.Find(P + "/VillagePanel").transform.GetChild(r).gameObject;
    static float Hp(int r) => Row(r).GetComponent<VillageItemScript>().Hp;

    [Fact]
    public void BattleListsTheVillageSendsUnitsAndAWinPaysAndOpensTheNextVillage()
    {
        BuildBarracks();
        // Two knights and an archer are hired, and 40 s of waiting lets all three finish training
        // before the battle.
        Run("tap Canvas/TopPanel/ArmyButton", "tap Canvas/HirePanel/Knight", "tap Canvas/HirePanel/Knight",
            "tap Canvas/HirePanel/Archer", "wait 40", "tap Canvas/HirePanel/CloseButton");
        var screen = Run("tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village1", "show " + P);
        Assert.Contains("VillageItem(Clone)/Title text=\"Castle\"", screen);
        Assert.Contains("VillageItem(Clone)/Hp text=\"20K\"", screen);
        Assert.Contains("VillageItem(Clone)#5/Title text=\"Garner\"", screen);
        Assert.Contains("FoodText text=\"500\"", screen);
        // Count 2 on the first container shows that the two knights share one container.
        Assert.Contains("UnitContainer(Clone)/Unit/Count text=\"2\"", screen);

        // Leaving before the start loses nothing.
        Run(U + "/Unit", Leave);
        // The army still counts all three units, so the unit picked before Leave was handed back.
        Assert.Contains("ArmyLabel text=\"3\"", Run("show Canvas/TopPanel"));

        // One knight from the first container and the archer from the second are sent, so
        // ForwardItem #2 is the archer.
        Run("tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village1", U + "/Unit", U + "#2/Unit");
        Assert.Contains("ForwardItem(Clone)#2/Title text=\"Archer\"", Run("show " + P + "/ForwardsPanel"));
        screen = Run(Attack, "wait 30", "show " + P);
        Assert.Contains("Text text=\"Speed up\"", screen);
        Assert.Contains("FoodText text=\"30\"", screen); // 85 dps * 30 s of 42000 HP

        // Pressing the button again, now labelled Speed up, ends the fight within 10 more seconds.
        Assert.Contains("sound: Win", Run(Attack, "wait 10"));
        screen = Run("show Canvas");
        Assert.Contains("Title text=\"A glorious victory!\"", screen);
        Assert.Contains("Profit/Gold text=\"500\"", screen);
        Assert.Contains("FoodLabel text=\"1940\"", screen); // 1750 - 200 - 110 + 500
        Assert.Contains("GoldLabel text=\"2150\"", screen); // 1750 - 100 + 500
        // Two of the three units were sent and are gone after the battle, leaving 3 - 2 = 1.
        Assert.Contains("ArmyLabel text=\"1\"", screen);
        Assert.Equal(100, GameManagerScript.Instance.CurrentExp);
        // A win unlocks the next village, so the map now shows Millbrook as village 2 of 5.
        Assert.Contains("Village2/Label text=\"Millbrook(2/5)\"",
            Run("tap Canvas/ResultPanel/CloseButton", "tap Canvas/BottomPanel/BattleButton", "show Canvas/Map"));
    }

    [Fact]
    public void SwipeMovesTheCameraWithinTheBackgroundOnlyInTheGameState()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton");
        Assert.Contains("Main Camera camera size=5 pos=(-2,14)", Run("swipe 40 0", "show Main Camera"));
        // A swipe far past the edge stops the camera at the background bound, (11.11,15.3).
        Assert.Contains("pos=(11.11,15.3)", Run("swipe -10000 -10000", "show Main Camera"));
        // While the build panel is open the swipe is ignored and the camera stays at the bound.
        Assert.Contains("pos=(11.11,15.3)", Run("tap Canvas/BottomPanel/BuildButton", "swipe 100 100", "show Main Camera"));
        // Back in the game state, swipe 100 100 moves both coordinates by -5 from the bound.
        Assert.Contains("pos=(6.11,10.3)", Run("tap Canvas/BuildPanel/CloseButton", "swipe 100 100", "show Main Camera"));
    }

    [Fact]
    public void SoundsPlayThroughTheSoundManager()
    {
        // BuildBarracks returns its output text too, so its sounds are the first entries in heard.
        var heard = BuildBarracks();
        heard += Run("tap Barracks(Clone)", "tap Barracks(Clone)/BuildingPanel/HireButton", "tap Canvas/HirePanel/CloseButton",
            "tap Windmill(Clone)", "tap Windmill(Clone)/BuildingPanel/UpgradeButton", "tap Canvas/UpgradePanel/CloseButton",
            "tap Mine(Clone)", "tap Mine(Clone)/BuildingPanel/UpgradeButton", "tap Canvas/UpgradePanel/CloseButton");
        GameManagerScript.Instance.Barracks.CreateUnit(0);
        heard += Run("tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village1", U + "/Unit",
            Attack, "wait 1", Leave);
        var expected = new[] { "Click", "Build", "Upgrade", "Click", "Casern", "Click", "Windmill", "Click", "Click", "Mine",
            "Click", "BattleUnit", "BattleNoise (loop)", "Lose" };
        // Only lines starting with "sound: " are kept and the 7-character prefix is cut off, so
        // the order of plays is compared exactly.
        Assert.Equal(expected, heard.Split('\n').Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)).ToArray());
        // A stop is printed as "sound stopped", which the filter above leaves out, so it is
        // checked on its own.
        Assert.Contains("sound stopped: BattleNoise", heard);
    }

    [Fact]
    public void UnitsHitTowersFirstAndTheCastleLast()
    {
        // Village 3: castle, windmill, mine, treasury, barn, archer and cannon towers.
        OpenBattle(2, 4, 4, 5);
        Run(U + "/Unit", U + "/Unit", U + "#2/Unit", Attack, "wait 5");
        Assert.True(Hp(5) < 6000);
        // After 5 s only the archer tower (row 5) has lost health; rows 0-4 and the cannon tower
        // (row 6) are still full.
        Assert.Equal(new float[] { 22000, 5500, 5500, 7000, 7000, 7000 }, new[] { 0, 1, 2, 3, 4, 6 }.Select(Hp));

        Run(Attack);
        // Up to 200 steps of 0.1 s (20 s); the loop ends at the first wait that prints anything,
        // such as the win sound.
        for (var step = 0; step < 200 && Run("wait 0.1") == ""; step++)
        {
            // While either tower row is active, no other building has been hit; once both are
            // gone, the castle stays whole while any of rows 1-4 stands.
            if (Row(5).activeSelf || Row(6).activeSelf) Assert.Equal(new float[] { 22000, 5500, 5500, 7000, 7000 }, new[] { 0, 1, 2, 3, 4 }.Select(Hp));
            else if (new[] { 1, 2, 3, 4 }.Any(r => Row(r).activeSelf))
                Assert.Equal(22000, Hp(0));
        }
        Assert.Contains("A glorious victory!", Run("show Canvas/ResultPanel"));
    }

    [Fact]
    public void ALossOrLeavingPaysTheShareDestroyedWithoutExp()
    {
        // Village 2: a knight (1200 HP, 40 dps) falls to the tower (30 dps) in 40 s.
        OpenBattle(1, 0);
        var screen = Run(U + "/Unit", Attack, "wait 45", "show Canvas");
        Assert.Contains("Title text=\"Defeat\"", screen);
        Assert.Contains("Profit/Food text=\"25\"", screen); // 1600 of 47500 HP, of 750
        // On a loss the result panel has no Exp entry.
        Assert.DoesNotContain("Canvas/ResultPanel/Exp", screen);
        Assert.Contains("FoodLabel text=\"1575\"", screen); // 1750 - 200 + 25
        Assert.Equal(0, GameManagerScript.Instance.Barracks.GetUnitsCount(0));
        // A defeat leaves the current village where it was.
        Assert.Equal(1, MApplication.instance.profile.CurrentVillage);

        // Leaving village 1 after 30 s: 1200 of 42000 HP.
        GameManagerScript.Instance.Barracks.CreateUnit(0);
        // The village is set back to 0 so that the leave case fights village 1.
        MApplication.instance.profile.CurrentVillage = 0;
        screen = Run("tap Canvas/ResultPanel/CloseButton", "tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village1",
            U + "/Unit", Attack, "wait 30", Leave, "show Canvas");
        Assert.Contains("Title text=\"Defeat\"", screen);
        // 1200 of 42000 HP is 2.86% of village 1's 500 gold prize, about 14.28, shown as 14.
        Assert.Contains("Profit/Gold text=\"14\"", screen);
        Assert.Equal(0, GameManagerScript.Instance.Barracks.GetUnitsCount(0));
    }
}
