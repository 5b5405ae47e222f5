/*
 * Build and move tests open the build panel, pick a building to get its ghost (the
 * "...Build(Clone)" object), drag it by screen coordinates and confirm or cancel. They then check
 * snapped positions, prices, grid occupancy and what reaches SavedData.xml. Red checks a build
 * button's first part image: a locked button shows " color=red" after the image, an open one ends
 * its line right after it. The last test raises the castle level in the saved file between quit
 * and Start, so limits tied to the castle level can be read without playing up to them.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class BuildMoveTests : GameTest
{
    /// <summary>
    /// L is the path prefix of the build list buttons; Drag needs screen x and y appended.
    /// </summary>
    private const string L = "tap Canvas/BuildPanel/ScrollView/Content/", Open = "tap Canvas/BottomPanel/BuildButton",
        Bonus = "tap Canvas/DailyBonusPanel/CloseButton", ShowGhost = "show BarracksBuild(Clone)",
        Drag = "drag BarracksBuild(Clone) ";

    private void Red(string screen, string button, string part, bool red)
    {
        // Matching the newline for an open button rules out any color suffix on that line.
        Assert.Contains(button + "/Part1 image=" + part + "01_1" + (red ? " color=red" : "\n"), screen);
    }

    [Fact]
    public void BuildListShowsCountsAndLocksResizesOnScrollAndCloses()
    {
        var s = Run(Bonus, Open, "show Canvas");
        // Count shows built / allowed: no barracks out of 1, the starting mine out of 1.
        Assert.Contains("BarracksButton/Count text=\"0/1\"", s);
        Assert.Contains("MineButton/Count text=\"1/1\"", s);
        Red(s, "BarracksButton", "barracks", false);
        Red(s, "MineButton", "mine", true);
        Red(s, "WindmillButton", "mill", true);
        Red(s, "ArcherTowerButton", "tower_archer", false);
        Red(s, "CannonTowerButton", "tower_cannon", true);

        // Tapping the locked mine button makes no ghost; after scrolling, buttons are scaled by
        // their place in the list (0.68 and 0.4 here).
        s = Run(L + "MineButton", "wait 0.1", "scroll -3", "show");
        Assert.DoesNotContain("MineBuild", s);
        Assert.Contains("BarracksButton image=panel scale=0.68", s);
        Assert.Contains("ArcherTowerButton image=panel scale=0.4", s);

        s = Run("tap Canvas/BuildPanel/CloseButton", "show Canvas");
        Assert.DoesNotContain("BuildPanel", s);
        Assert.Contains("BottomPanel/BuildButton", s);
    }

    [Fact]
    public void PlacingABarracksSnapsPaysBuildsAndSaves()
    {
        var s = Run(Bonus, Open, L + "BarracksButton", ShowGhost);
        Assert.Contains("pos=(0,12.16)", s);

        // At screen (640,400) the ghost snaps to (0,14.72), but no confirm button appears there
        // because the spot overlaps taken cells.
        s = Run(Drag + "640 400", ShowGhost);
        Assert.Contains("pos=(0,14.72)", s);
        Assert.DoesNotContain("BuildButton", s);

        s = Run(Drag + "700 300", "tap BarracksBuild(Clone)/BuildButton", "show");
        // Right after confirming, the barracks has its collider disabled and so cannot be tapped
        // while it is being built.
        Assert.Contains("Barracks(Clone) pos=(0.64,13.12) [collider disabled]", s);
        // Food drops from 1750 to 1550, the barracks' price of 200.
        Assert.Contains("FoodLabel text=\"1550\"", s);
        Assert.Equal(1, GameManagerScript.Instance.Barracks.CurrentLevel);
        // After 2.5 s the building can be tapped.
        Assert.Contains("Barracks(Clone) pos=(0.64,13.12) [tap]", Run("wait 2.5", "show"));

        s = Run(Open, L + "ArcherTowerButton", "tap ArcherTowerBuild(Clone)/CancelButton", "show");
        Assert.DoesNotContain("ArcherTower", s);
        // Cancelling the archer tower ghost spends nothing: gold stays 1750.
        Assert.Contains("GoldLabel text=\"1750\"", s);

        // Quitting writes the save, which is then read back directly.
        Run("quit");
        var saved = XML_Serializator.DeXml(Path.Combine(DataDir, "SavedData.xml"));
        var b = saved.Buildings.Find(x => x.Name == "BuildingPrefabs/Barracks");
        // The barracks is stored by its first grid cell's ordinal, 621 for the spot at
        // (0.64,13.12).
        Assert.Equal(621, b.FirstGridCellOrdinalNumber);
        Assert.Equal(1, b.Level);
    }

    [Fact]
    public void MovingABuildingLiftsItAndConfirmOrCancelPlacesIt()
    {
        var s = Run(Bonus, "tap Canvas/BottomPanel/MoveButton", "tap Castle(Clone)", "show");
        Assert.Contains("MoveButton image=button_replace_activ", s);
        // In move mode the castle does not lift into a ghost.
        Assert.DoesNotContain("CastleBuild", s);

        s = Run("tap Mine(Clone)", "show");
        // The mine lifts into a ghost at its own position, with the sorting order it had there.
        Assert.Contains("MineBuild(Clone) sprite=mine01_1 order=2720 pos=(4.48,15.04)", s);

        s = Run("drag MineBuild(Clone) 700 300", "tap MineBuild(Clone)/BuildButton", "show");
        Assert.Contains("Mine(Clone) pos=(0.64,13.12) [tap]", s);
        // Confirming a move ends move mode: the Move button goes back to its normal image.
        Assert.Contains("MoveButton image=button_replace [tap]", s);

        // Its cells moved with it: the old cell is free, the new one taken.
        s = Run(Open, L + "BarracksButton", Drag + "963 435", ShowGhost);
        // The barracks ghost can be confirmed on the mine's old spot (4.48,15.04), since those
        // cells were freed.
        Assert.Contains("pos=(4.48,15.04)", s);
        Assert.Contains("/BuildButton", s);
        Assert.DoesNotContain("/BuildButton", Run(Drag + "700 300", ShowGhost));

        s = Run("tap BarracksBuild(Clone)/CancelButton", "tap Canvas/BottomPanel/MoveButton", "tap Treasury(Clone)",
            "drag TreasuryBuild(Clone) 640 100", "tap TreasuryBuild(Clone)/CancelButton", "show");
        Assert.Contains("Treasury(Clone) pos=(-4.48,15.04) [tap]", s);
        Assert.Contains("MoveButton image=button_replace [tap]", s);
    }

    [Fact]
    public void GridKeepsAOneCellBorderAndTreatsOffGridCellsAsTaken()
    {
        // An archer tower is built at screen (700,300); a barracks ghost is then dragged next to
        // it.
        Run(Bonus, Open, L + "ArcherTowerButton", "drag ArcherTowerBuild(Clone) 700 300",
            "tap ArcherTowerBuild(Clone)/BuildButton", Open, L + "BarracksButton");
        foreach (var x in new[] { 700, 760 })
            Assert.DoesNotContain("/BuildButton", Run(Drag + x + " 300", ShowGhost));
        Assert.Contains("/BuildButton", Run(Drag + "820 300", ShowGhost));

        // The top corner cell: its border lies partly off the grid.
        var s = Run(Drag + "640 700", "tap BarracksBuild(Clone)/BuildButton", "show");
        Assert.Contains("Barracks(Clone) pos=(0,18.56)", s);

        foreach (var cell in new[] { new GridScript.Index(28, 28), new GridScript.Index(0, 30), new GridScript.Index(-1, 0) })
            Assert.True(GridScript.Instance.CheckCellsOccupy(new List<GridScript.Index> { cell }));
    }

    [Fact]
    public void BuildButtonsLockOnResourcesAndCastleLevelLimits()
    {
        // The game quits so the saved file can be edited; Start loads the edited file.
        Run("quit");
        var path = Path.Combine(DataDir, "SavedData.xml");
        var state = XML_Serializator.DeXml(path);
        state.Buildings.Find(b => b.Name == "BuildingPrefabs/Castle").Level = 2;
        XML_Serializator.SaveXml(state, path);
        Start();

        var game = GameManagerScript.Instance;
        // 199 food is one short of the barracks' 200, which locks it on food alone.
        game.CurrentFoodCount = 199;
        game.CurrentGoldCount = 99;
        var s = Run(Open, "show Canvas/BuildPanel");
        // A level-2 castle allows 2 mines and 2 archer towers.
        Assert.Contains("MineButton/Count text=\"1/2\"", s);
        Assert.Contains("ArcherTowerButton/Count text=\"0/2\"", s);
        Red(s, "BarracksButton", "barracks", true);
        Red(s, "MineButton", "mine", false);
        Red(s, "WindmillButton", "mill", true);
        Red(s, "ArcherTowerButton", "tower_archer", true);
        // Tapping a locked button makes no ghost.
        Assert.DoesNotContain("WindmillBuild", Run(L + "WindmillButton", "show"));

        game.CurrentFoodCount = 99;
        game.CurrentGoldCount = 5000;
        s = Run("tap Canvas/BuildPanel/CloseButton", Open, "show Canvas/BuildPanel");
        Red(s, "MineButton", "mine", true);
        // With 99 food and 5000 gold the windmill unlocks, so its lock above came from gold.
        Red(s, "WindmillButton", "mill", false);
        Red(s, "CannonTowerButton", "tower_cannon", false);
        Red(s, "WizardTowerButton", "tower_magic", true);

        game.CurrentFoodCount = 200;
        // The windmill is confirmed at the ghost's starting spot without a drag.
        s = Run(L + "WindmillButton", "tap WindmillBuild(Clone)/BuildButton", Open, "show Canvas/BuildPanel");
        Assert.Contains("WindmillButton/Count text=\"2/2\"", s);
        // At its 2/2 limit the windmill stays locked however much gold there is.
        Red(s, "WindmillButton", "mill", true);
        Red(s, "BarracksButton", "barracks", false);

        Run(L + "BarracksButton", Drag + "700 300", "tap BarracksBuild(Clone)/BuildButton");
        game.CurrentFoodCount = 1000;
        s = Run(Open, "show Canvas/BuildPanel");
        Assert.Contains("BarracksButton/Count text=\"1/1\"", s);
        // 1000 food does not unlock a second barracks: the 1/1 limit locks it.
        Red(s, "BarracksButton", "barracks", true);
    }
}
