/*
 * Hire tests open the army panel and check each unit button's lock state from its icon line: no
 * suffix when hirable, " color=red" when resources or army room are short, and half alpha when the
 * barracks level is too low. They also cover the training queue over wait commands and over time
 * away, the unit info panel, and the battle map, which only opens once a barracks exists and then
 * enables only the current village. Reopen closes and reopens the panel so its buttons are drawn
 * again from the current amounts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HireTests : GameTest
{
    private const string Hire = "Canvas/HirePanel/", Army = "tap Canvas/TopPanel/ArmyButton";

    [Fact]
    public void HiringPaysQueuesAndTrainsUnitsInTurn()
    {
        BuildBarracks();
        var screen = Run(Army, "show Canvas/HirePanel");
        // The newline right after the icon shows the knight button carries no color suffix.
        Assert.Contains(Hire + "Knight/UnitImage image=icon_knight\n", screen);
        // The ogre icon is drawn at half alpha: it needs a second-level barracks.
        Assert.Contains(Hire + "Ogre/UnitImage image=icon_ogre color=(1,1,1,0.5)", screen);

        screen = Run("tap " + Hire + "Knight", "tap " + Hire + "Knight", "tap " + Hire + "Archer", "show Canvas");
        // The three hires are paid at once: 310 food and 100 gold.
        Assert.Contains("FoodLabel text=\"1440\"", screen);
        Assert.Contains("GoldLabel text=\"1650\"", screen);
        Assert.Contains("ArmyLabel text=\"3\"", screen);
        // Units train one at a time in tap order; two knights are still queued.
        Assert.Contains("Knight/ProducingProgress/InProgress text=\"2\"", screen);

        // Each knight takes 10 s, so after 11 s one is done and one is in training.
        screen = Run("wait 11", "show Canvas/HirePanel");
        Assert.Contains("Knight/ProducingProgress/InProgress text=\"1\"", screen);
        Assert.Contains("Knight/Total text=\"1\"", screen);
        Assert.Contains("Archer/Total text=\"0\"", screen);

        // By 36 s both knights (10 s each) and the archer (15 s) are done.
        screen = Run("wait 25", "show Canvas/HirePanel");
        Assert.Contains("Knight/Total text=\"2\"", screen);
        Assert.Contains("Archer/Total text=\"1\"", screen);
        Assert.Contains("Archer/TimeCost/Text", screen);

        // The info button closes the hire panel and opens the ogre's stats.
        screen = Run("tap " + Hire + "Ogre/InfoButton", "show Canvas");
        Assert.DoesNotContain("HirePanel", screen);
        Assert.Contains("UnitInfoPanel/Name text=\"Ogre\"", screen);
        Assert.Contains("UnitInfoPanel/Hp text=\"3000\"", screen);
        Assert.Contains("UnitInfoPanel/Attack text=\"45\"", screen);
        Assert.Contains("UnitInfoPanel/UnitImage image=icon_ogre", screen);
        Assert.Contains("Description text=\"Maybe he", screen);
        Assert.Contains("UnitInfoPanel/Requirement text=\"You need 2nd level casern.\"", screen);

        screen = Run("tap Canvas/UnitInfoPanel/CloseButton", "show Canvas");
        Assert.DoesNotContain("UnitInfoPanel", screen);
        Assert.Contains(Hire + "Knight", screen);
        screen = Run("tap " + Hire + "CloseButton", "show Canvas");
        Assert.DoesNotContain("HirePanel", screen);
        Assert.Contains("Canvas/BottomPanel/BuildButton", screen);

        Run(Army, "tap " + Hire + "Archer");
        // A minute away is enough for the queued archer to finish.
        ReturnAfter(TimeSpan.FromMinutes(1));
        screen = Run(Army, "show Canvas/HirePanel");
        Assert.Contains("Archer/Total text=\"2\"", screen);
        Assert.Contains("Archer/TimeCost/Text", screen);
    }

    [Fact]
    public void BattleButtonOpensTheMapWithOnlyTheCurrentVillageOpen()
    {
        // With no barracks the battle button leaves the map closed.
        Assert.Contains("Canvas/Map is inactive", Run("tap Canvas/DailyBonusPanel/CloseButton",
            "tap Canvas/BottomPanel/BattleButton", "show Canvas/Map"));
        BuildBarracks();
        // CurrentVillage 2 makes Village3 the open one: earlier villages are off and later ones
        // locked.
        MApplication.instance.profile.CurrentVillage = 2;
        var screen = Run("tap Canvas/BottomPanel/BattleButton", "show Canvas");
        Assert.DoesNotContain("BottomPanel", screen);
        Assert.Contains("Map/Village1 image=village_off [button disabled]", screen);
        Assert.Contains("Map/Village2 image=village_off [button disabled]", screen);
        Assert.Contains("Map/Village3 image=village_on [tap]", screen);
        Assert.Contains("Map/Village3/Label text=\"Stonehill(3/5)\"", screen);
        Assert.Contains("Map/Village4 image=village_lock [button disabled]", screen);

        // Disabled village buttons answer "cannot tap".
        Assert.Contains("cannot tap", Run("tap Canvas/Map/Village1", "tap Canvas/Map/Village4"));
        screen = Run("tap Canvas/Map/BackButton", "show Canvas");
        Assert.DoesNotContain("Canvas/Map", screen);
        Assert.Contains("Canvas/BottomPanel/BattleButton", screen);

        Assert.Contains("Canvas/BattlePanel", Run("tap Canvas/BottomPanel/BattleButton", "tap Canvas/Map/Village3", "show Canvas"));
    }

    private string Reopen()
    {
        return Run("tap " + Hire + "CloseButton", Army, "show Canvas/HirePanel");
    }

    [Fact]
    public void HireLocksByLevelResourcesAndArmyRoom()
    {
        BuildBarracks();
        Run(Army);
        var game = GameManagerScript.Instance;
        // 35 gold is enough for a knight but not an archer.
        game.CurrentGoldCount = 35;
        var screen = Reopen();
        Assert.Contains("Knight/UnitImage image=icon_knight\n", screen);
        Assert.Contains("Archer/UnitImage image=icon_archer color=red", screen);
        screen = Run("tap " + Hire + "Archer", "show Canvas/TopPanel/ArmyLabel");
        Assert.Contains("ArmyLabel text=\"0\"", screen);
        // A tap on a locked button hires nothing and spends nothing.
        Assert.Equal(35, game.CurrentGoldCount);
        // One hire rechecks every button: 5 gold is left, too little for a knight too.
        screen = Run("tap " + Hire + "Knight", "show Canvas/HirePanel");
        Assert.Contains("Knight/UnitImage image=icon_knight color=red", screen);

        game.CurrentGoldCount = 4000;
        game.CurrentFoodCount = 35;
        screen = Reopen();
        Assert.Contains("Knight/UnitImage image=icon_knight color=red", screen);
        Assert.Contains("Archer/UnitImage image=icon_archer\n", screen);

        game.CurrentFoodCount = 4000;
        Reopen();
        // One knight and 19 archers make 20, the level 1 barracks' room, which locks both buttons
        // whatever the resources.
        Run(Enumerable.Repeat("tap " + Hire + "Archer", 19).ToArray());
        screen = Run("show Canvas");
        Assert.Contains("ArmyLabel text=\"20\"", screen);
        Assert.Contains("Knight/UnitImage image=icon_knight color=red", screen);
        Assert.Contains("Archer/UnitImage image=icon_archer color=red", screen);

        // Level 2: room for 30 and two more unit types.
        Run("tap " + Hire + "CloseButton", "tap Barracks(Clone)", "tap Barracks(Clone)/BuildingPanel/UpgradeButton",
            "tap Canvas/UpgradePanel/BottomPanel/UpgradeButton", "wait 61");
        screen = Run(Army, "show Canvas/HirePanel");
        Assert.Contains("Knight/UnitImage image=icon_knight\n", screen);
        Assert.Contains("Wizard/UnitImage image=icon_wizard\n", screen);
        // The titan still needs a higher barracks level.
        Assert.Contains("Titan/UnitImage image=icon_titan color=(1,1,1,0.5)", screen);
    }

    [Fact]
    public void TimeAwayFinishesQueuedUnitsInTurnAndAdvancesTheNext()
    {
        BuildBarracks();
        // Queue order is knight, archer, knight.
        Run(Army, "tap " + Hire + "Knight", "tap " + Hire + "Archer", "tap " + Hire + "Knight");
        // 30 s: the knight (10 s) and the archer (15 s) finish, the second knight is half done.
        ReturnAfter(TimeSpan.FromSeconds(30));
        var screen = Run(Army, "show Canvas");
        Assert.Contains("Knight/Total text=\"1\"", screen);
        Assert.Contains("Archer/Total text=\"1\"", screen);
        var left = Commands.Find(Hire + "Knight/ProducingProgress").GetComponent<Slider>().value;
        // The second knight has had about 5 of its 10 s.
        Assert.InRange(left, 0.3f, 0.6f);

        // Time away shorter than the barracks' upgrade left gives no training time, and takes none.
        Run("tap " + Hire + "CloseButton", "tap Barracks(Clone)", "tap Barracks(Clone)/BuildingPanel/UpgradeButton",
            "tap Canvas/UpgradePanel/BottomPanel/UpgradeButton");
        ReturnAfter(TimeSpan.FromSeconds(5));
        Run(Army);
        // The value may stay the same but must not pass left, and must stay at least 0.3.
        Assert.InRange(Commands.Find(Hire + "Knight/ProducingProgress").GetComponent<Slider>().value, 0.3f, left);
    }
}
