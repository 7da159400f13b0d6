/*
 * Tests that build boards from letter rows with Play.Level, start them with Play.Start and tap
 * cells by column and row. Each then checks the board through Play.At codes, Play.Count, score,
 * moves, visible rows or the top popup. Play.Tap runs frames until the board is idle again, so
 * every assertion sees the state after falls, slides and refills. Play.Start clears the shared
 * statics first, so no test depends on the one before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void CampaignStartFillsTheBoardAndWaitsForPlay()
    {
        // The first text line is row 0, so (1,0) is Rn on the top row and (0,1) is Gn below the
        // missing "##" cell.
        Play.Start(Play.Level("## Rn\nGn Bn"), GameKind.Campaign);
        Assert.Equal("Rn", Play.At(1, 0));
        Assert.Equal("Gn", Play.At(0, 1));
        // Only the top-row cell is expected to be a generator, not the cell in the second row.
        Assert.True(The.gameLogic.GetCell(1, 0).IsGenerator && !The.gameLogic.GetCell(0, 1).IsGenerator);
        Assert.IsType<MissionPopup>(Play.Popup());
        // The mission text matches Level's defaults of 10 moves and a target of 1000.
        Assert.Equal("Score 1000 points in 10 moves.", Play.Popup().text);

        // Press calls the popup's public Play method by reflection and then idles, so the popup
        // should be gone.
        Play.Press("Play");
        Assert.Null(Play.Popup());
        Assert.Equal("Score 0  Moves 10  Target 1000", GameGuiJelly.instance.text);
        Assert.Equal("AirBalloon 1", BoosterButton.buttons[0].text);
    }

    [Fact]
    public void ChainBurnsScoresWithClimbingMultiplierAndRefills()
    {
        // With generate on, the board is expected to refill, which the check that every cell holds
        // a candy relies on.
        var level = Play.Level("Rn R2 Gn\nBn Rn Gn", generate: true);
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.None, Count = 1, Interval = 1 });    // a slot left empty
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.Bomb, ColorKind = ColorKind.Random, Count = 1, Interval = 1 });
        var game = Play.Start(level);
        Play.Tap(0, 0);
        // The three touching reds at (0,0), (1,0) and (1,1) are expected to give (10 + 20 + 30) *
        // 2 = 120 points.
        Assert.Equal((10 + 20 + 30) * 2, (int)game.score);
        Assert.Equal(1, (int)game.moves);
        Assert.Equal(1, Play.Count(ItemKind.Bomb));
        Assert.All(game.cells.Cast<Cell>(), cell => Assert.NotNull(cell.candy));
    }

    [Fact]
    public void BoardFallsAndSlidesLeftIntoSupportedCells()
    {
        // Tapping (0,0) burns the red pair in column 0. Column 1 (Gn over Bn) then slides into
        // column 0, and column 2 (empty over Yn) slides into column 1.
        Play.Start(Play.Level("Rn Gn ..\nRn Bn Yn"));
        Play.Tap(0, 0);
        Assert.Equal("Gn", Play.At(0, 0));
        Assert.Equal("Bn", Play.At(0, 1));
        Assert.Equal("Yn", Play.At(1, 1));
        Assert.Equal("..", Play.At(1, 0));
    }

    [Fact]
    public void LoneCandyOrTapUnderPopupBurnsNothing()
    {
        var game = Play.Start(Play.Level("Rn Gn\nBn Rn"));
        // The two reds only touch diagonally, so the tap burns nothing and uses no move.
        Play.Tap(0, 0);
        Assert.Equal("Rn", Play.At(0, 0));
        Assert.Equal(0, (int)game.moves);

        // A campaign start leaves the MissionPopup open, so even a tap on a red pair does nothing.
        game = Play.Start(Play.Level("Rn Rn\nBn Gn"), GameKind.Campaign);
        Play.Tap(0, 0);
        Assert.Equal("Rn", Play.At(0, 0));
        Assert.Equal(0, (int)game.moves);
    }

    [Fact]
    public void SpringClearsItsRow()
    {
        var game = Play.Start(Play.Level("Rn -z Gn\nBn Yn Bn"));
        // Tapping the "-z" item empties the whole top row, while Yn below it stays put.
        Play.Tap(1, 0);
        Assert.Equal(new[] { "..", "..", ".." }, new[] { Play.At(0, 0), Play.At(1, 0), Play.At(2, 0) });
        Assert.Equal("Yn", Play.At(1, 1));
        Assert.Equal(1, (int)game.moves);
    }

    [Fact]
    public void KeyFreedBesideChainOpensEveryLock()
    {
        Play.Start(Play.Level("Rn Rn -k\nGn -l Bn"));
        // Tapping the key while it is still boxed leaves it on the board.
        Play.Tap(2, 0);
        Assert.Equal(1, Play.Count(ItemKind.Key));
        // The red pair burns beside the key, which clears the key's box.
        Play.Tap(0, 0);
        var key = The.gameLogic.cells.Cast<Cell>().Single(c => c.candy is Key).candy;
        Assert.True(((Key)key).box == null);
        // The key's cell is read from the key itself, since the falls and slides may have moved
        // it.
        Play.Tap(key.Cell.column, key.Cell.row);
        Assert.Equal(0, Play.Count(ItemKind.Lock));
        Assert.Equal(0, Play.Count(ItemKind.Key));

        Play.Start(Play.Level("Rn Gn\nGn -k"));
        Assert.True(((Key)The.gameLogic.GetCell(1, 1).candy).box == null);
    }

    [Fact]
    public void ObstacleBreaksBesideChainWhileStaticObstacleAndLockStay()
    {
        Play.Start(Play.Level("-s Gn -o\nBn Gn -l\nBn Yn .."));
        // The green pair at (1,0) and (1,1) burns and breaks the obstacle beside it, while the "s"
        // cell and the lock keep their kind letters.
        Play.Tap(1, 0);
        Assert.Equal(0, Play.Count(ItemKind.Obstacle));
        Assert.Equal('s', Play.At(0, 0)[1]);
        Assert.Equal('l', Play.At(2, 1)[1]);
        Assert.Equal("..", Play.At(2, 2));
    }

    [Fact]
    public void CageBlocksTapAndBreaksBesideChain()
    {
        var game = Play.Start(Play.Level("Rn Rn Gn* Gn\nBn Yn Bn Yn"));
        // The caged green, and the green that touches only it, both count as no move.
        Play.Tap(2, 0);
        Play.Tap(3, 0);
        Assert.Equal(0, (int)game.moves);
        // The red at (1,0) burns beside the cage and breaks it, so the greens can be tapped
        // afterwards.
        Play.Tap(0, 0);
        Assert.DoesNotContain(game.cells.Cast<Cell>(), c => c.candy != null && c.candy.cage);
        var green = game.cells.Cast<Cell>().First(c => Play.At(c.column, c.row) == "Gn");
        Play.Tap(green.column, green.row);
        // One move for the reds and one for the greens gives 2.
        Assert.Equal(2, (int)game.moves);
        Assert.DoesNotContain(game.cells.Cast<Cell>(), c => Play.At(c.column, c.row) == "Gn");
    }

    [Fact]
    public void EmptyCageBlocksItsCellUntilBroken()
    {
        Play.Start(Play.Level("Yn Bn\n-e Rn\nGn Rn"));
        // The empty cage at (0,1) holds Yn in the top row.
        Assert.Equal("Yn", Play.At(0, 0));
        // The reds at (1,1) and (1,2) burn beside the cage, and Yn then falls into (0,1).
        Play.Tap(1, 1);
        Assert.Equal(0, Play.Count(ItemKind.EmptyCage));
        Assert.Equal("Yn", Play.At(0, 1));
    }

    [Fact]
    public void PetBoxSendsHarvestWhichIsCollectedWithDiamond()
    {
        var game = Play.Start(Play.Level("Gp Gn\nGn Bd", WinCondition.CollectTargetItems,
            targets: new[] { new ItemCount { ItemKind = ItemKind.Harvest, Count = 1 }, new ItemCount { ItemKind = ItemKind.Diamond, Count = 1 } }));
        Assert.Equal(0, Play.Count(ItemKind.Diamond));
        // The tap burns the greens (0,0), (1,0) and (0,1), including the "p" item. After that, no
        // Harvest should remain, both targets should reach zero and the win popup should show.
        Play.Tap(0, 1);
        Assert.Equal(0, Play.Count(ItemKind.Harvest));
        Assert.All(The.level.TargetCandies, item => Assert.Equal(0, item.Count));
        Assert.IsType<WinLevelPopup>(Play.Popup());
    }

    [Fact]
    public void BombBurstsItsEightNeighbours()
    {
        var game = Play.Start(Play.Level("Rn Gn Bn Yn\nYn -b Rn Gn\nGn Bn Yn Rn"));
        Play.Tap(1, 1);
        // The bomb and its eight neighbours are 9 of the 12 cells. That leaves column 3's three
        // candies, which slide left with no refill.
        Assert.Equal(3, game.cells.Cast<Cell>().Count(c => c.candy != null));
        Assert.Equal(1, (int)game.moves);
    }

    [Fact]
    public void PoppedBalloonSplashesItsColour()
    {
        Play.Start(Play.Level("Rn Rn Ga Yn\nGn Bn Gn Gn"));
        Play.Tap(0, 0);
        Assert.DoesNotContain(The.gameLogic.cells.Cast<Cell>(), c => c.candy != null && c.candy.GetColor() == ColorKind.Green);
        // Of 8 candies, the 2 reds and all 4 greens are expected to go, leaving Yn and Bn.
        Assert.Equal(2, The.gameLogic.cells.Cast<Cell>().Count(c => c.candy != null));
    }

    [Fact]
    public void TallLevelShowsNineRowsAndMovesDownAsTopEmpties()
    {
        // Each of the 12 rows is a same-colour pair, cycling R, G, B, Y, so every row can be
        // burned on its own.
        var rows = Enumerable.Range(0, 12).Select(i => "RGBY"[i % 4] + "n " + "RGBY"[i % 4] + "n");
        var game = Play.Start(Play.Level(string.Join("\n", rows)));
        // Only rows 0 to 8 are expected to be visible.
        Assert.Equal((0, 8), (game.minVisibleRow, game.maxVisibleRow));
        // Row 10 holds a blue pair but lies outside the visible rows, so the tap uses no move.
        Play.Tap(0, 10);
        Assert.Equal(0, (int)game.moves);
        Play.Tap(0, 0);
        // Burning the top row is expected to move the nine-row window down by one.
        Assert.Equal((1, 9), (game.minVisibleRow, game.maxVisibleRow));
    }
}
