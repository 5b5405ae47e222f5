/*
 * Daily tests cover what waits on return: the theft report, the daily bonus and its streak, and
 * experience levels. ReturnWith quits, moves only the profile's last-bonus time back by the given
 * span, applies an edit and starts again, so the bonus logic sees the time away but nothing is
 * produced. ReturnAfter is used where the stores should fill as well. Number pulls the whole
 * number shown in one text field out of show output.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DailyTests : GameTest
{
    private static int Number(string screen, string path)
    {
        // The path is escaped so its slashes and parentheses match literally; a missing field
        // leaves the group empty and makes int.Parse throw, failing the test.
        return int.Parse(Regex.Match(screen, Regex.Escape(path) + " text=\"(\\d+)\"").Groups[1].Value);
    }

    /// <summary>Away for the bonus clock only, so nothing is produced meanwhile.</summary>
    private void ReturnWith(TimeSpan sinceBonus, Action<BaseProfile> edit)
    {
        Run("quit");
        EditProfile(p =>
        {
            // Ticks are subtracted, so the last bonus seems to lie further in the past.
            p.lastBonusEnterTime -= sinceBonus.Ticks;
            edit(p);
        });
        Start();
    }

    [Fact]
    public void ReturnAfterADayShowsTheftAndTheNextDailyBonus()
    {
        Run("tap Canvas/DailyBonusPanel/CloseButton");
        ReturnAfter(TimeSpan.FromHours(36));
        var screen = Run("show Canvas");

        var gold = Number(screen, "HijackingPanel/Gold");
        var food = Number(screen, "HijackingPanel/Food");
        // The theft takes a random amount from 200 to 500 of each resource.
        Assert.InRange(gold, 200, 500);
        Assert.InRange(food, 200, 500);
        // A second day in a row pays 1000, and the panel shows 1500 for the next.
        Assert.Contains("DailyBonusPanel/Gold text=\"1000\"", screen);
        Assert.Contains("NextPanel/NextGold text=\"1500\"", screen);
        // The day and a half filled the stores to their 5000 caps before the theft and the bonus.
        Assert.Equal(6000 - gold, Number(screen, "GoldLabel"));
        Assert.Equal(6000 - food, Number(screen, "FoodLabel"));

        screen = Run("tap Canvas/HijackingPanel/CloseButton", "tap Canvas/DailyBonusPanel/CloseButton", "show Canvas");
        Assert.DoesNotContain("HijackingPanel", screen);
        Assert.DoesNotContain("DailyBonusPanel", screen);
    }

    [Fact]
    public void ExpFromAWinMovesTheBarAndRaisesTheLevel()
    {
        BuildBarracks();
        Run("tap Canvas/TopPanel/ArmyButton",
            "tap Canvas/HirePanel/Knight",
            "wait 11",
            "tap Canvas/HirePanel/CloseButton");
        // Two earlier wins' worth of exp; the first village's 100 crosses level 1's 250.
        GameManagerScript.Instance.CurrentExp = 150;

        // The battle button is tapped twice: once to start the fight, once to speed it up.
        var screen = Run("tap Canvas/BottomPanel/BattleButton",
            "tap Canvas/Map/Village1",
            "tap Canvas/BattlePanel/BottomUnitsPanel/UnitContainer(Clone)/Unit",
            "tap Canvas/BattlePanel/BattleButton",
            "tap Canvas/BattlePanel/BattleButton",
            "wait 30",
            "show Canvas");

        Assert.Contains("A glorious victory!", screen);
        Assert.Contains("ExpText text=\"100\"", screen);
        Assert.Contains("LevelupPanel/Level text=\"2\"", screen);
        Assert.Contains("LevelLabel text=\"2\"", screen);
        Assert.Equal(250, GameManagerScript.Instance.CurrentExp);
        // 0.31 is the slider's starting point at a fresh level, 0.307, rounded.
        Assert.Contains("ExpSlider slider=0.31", screen);

        Assert.DoesNotContain("LevelupPanel", Run("tap Canvas/LevelupPanel/CloseButton", "show Canvas"));
    }

    [Fact]
    public void DailyBonusWindowsAndStreak()
    {
        // Streak position 6 pays 3500 and shows no next panel.
        ReturnWith(TimeSpan.FromHours(30), p => p.dailyBonusRow = 6);
        var screen = Run("show Canvas");
        Assert.Contains("DailyBonusPanel/Gold text=\"3500\"", screen);
        Assert.DoesNotContain("NextPanel", screen);

        ReturnAfter(TimeSpan.FromHours(30));
        screen = Run("show Canvas");
        // After the last day of the streak the bonus starts over at 500.
        Assert.Contains("DailyBonusPanel/Gold text=\"500\"", screen);
        Assert.Contains("NextPanel/NextGold text=\"1000\"", screen);

        ReturnAfter(TimeSpan.FromHours(30));
        Assert.Contains("DailyBonusPanel/Gold text=\"1000\"", Run("show Canvas"));

        // Two days or more restarts the streak, with the theft as well.
        ReturnAfter(TimeSpan.FromDays(3));
        screen = Run("show Canvas");
        Assert.Contains("DailyBonusPanel/Gold text=\"500\"", screen);
        Assert.Contains("NextPanel/NextGold text=\"1000\"", screen);
        Assert.Contains("HijackingPanel/Gold", screen);

        // 23 h is too soon for either a bonus or a theft.
        ReturnAfter(TimeSpan.FromHours(23));
        screen = Run("show Canvas");
        Assert.DoesNotContain("DailyBonusPanel", screen);
        Assert.DoesNotContain("HijackingPanel", screen);
    }

    [Fact]
    public void TheftIsCutByTowersAndNeverGoesBelowZero()
    {
        var cells = GridScript.Instance.GetCellsPositions();
        // Seven archer towers are written straight into the village data at cells 300, 304, up to
        // 324, four cells apart.
        for (var i = 0; i < 7; i++)
        {
            var cell = cells[300 + 4 * i];
            GameManagerScript.Instance.XmlData.AddItem(new XML_BuildingDataScript("BuildingPrefabs/ArcherTower",
                new Vector3(cell.x, cell.y, 1), 1, 300 + 4 * i, 0f));
        }
        ReturnWith(TimeSpan.FromHours(36), p => p.GoldCount = p.FoodCount = 50);
        var screen = Run("show Canvas");

        Assert.Equal(7, GameManagerScript.Instance.TowersCurrentCount);
        // Seven towers cut each 200-500 loss by 70%.
        Assert.InRange(Number(screen, "HijackingPanel/Gold"), 60, 150);
        Assert.InRange(Number(screen, "HijackingPanel/Food"), 60, 150);
        // 50 of each is taken down to 0, not below, before the 1000 bonus.
        Assert.Equal(1000, Number(screen, "GoldLabel"));
        Assert.Equal(1000, Number(screen, "FoodLabel"));
    }

    [Fact]
    public void ExpThresholdsAre250ForLevel1And1000ForLevel2()
    {
        var game = GameManagerScript.Instance;
        var slider = UiManagerScript.Instance.ExpSlider;

        game.AddReward(0, 0, 249);
        Assert.Equal(1, game.CurrentLevel);
        // The slider runs from 0.307 to 1.0 across a level: 249 of 250 gives about 0.997.
        Assert.Equal(0.307f + 0.693f * 249 / 250, slider.value, 0.001);
        Assert.DoesNotContain("LevelupPanel", Run("show Canvas"));

        game.AddReward(0, 0, 1);
        Assert.Contains("LevelLabel text=\"2\"", Run("show Canvas"));
        // Exactly 250 raises the level and puts the slider back at its start.
        Assert.Equal(0.307f, slider.value, 0.001);

        game.AddReward(0, 0, 375);
        Assert.Equal(2, game.CurrentLevel);
        // Level 2 spans 750 exp (250 to 1000): 375 is half, about 0.654.
        Assert.Equal(0.307f + 0.693f * 375 / 750, slider.value, 0.001);

        // 250 + 375 + 375 = 1000 reaches level 3 and opens the level-up panel.
        game.AddReward(0, 0, 375);
        var screen = Run("show Canvas");
        Assert.Contains("LevelupPanel/Level text=\"3\"", screen);
        Assert.Contains("LevelLabel text=\"3\"", screen);
    }
}
