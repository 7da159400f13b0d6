/*
 * Plays small levels through the engine's frames and checks what the player would see: popups, the
 * HUD text, the board letters, saved progress and booster counts. Each test starts its own level
 * with Play.Start, sometimes as a campaign with a progress object it then inspects, and acts
 * through Play's taps, button presses, booster clicks, keys and waits. The helpers read The.level
 * and The.gameLogic, so they describe the level started last; where Console.Error is captured it
 * is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level's flow through GameScene and the engine's frames: win (4), lose (5), boosters (6), hints and
/// the bot (7), cheats (9), pause (15)</summary>
public class FlowTests
{
    /// <summary>The board as the host's letters, rows joined by |, * for a cage</summary>
    static string Board()
    {
        // Row 0 comes first, so an untouched "Rn Gn\nBn Yn" board reads "Rn Gn|Bn Yn".
        return string.Join("|", Enumerable.Range(0, The.level.numberOfRows).Select(r => string.Join(" ",
            Enumerable.Range(0, The.level.numberOfColumns).Select(c =>
            {
                var candy = The.gameLogic.GetCell(c, r).candy;
                return Play.At(c, r) + (candy != null && candy.cage ? "*" : "");
            }))));
    }

    /// <summary>
    /// The hint shows as soft-locked candies, each listed by its cell's ToString as column x row,
    /// such as 2x2.
    /// </summary>
    static List<string> Hinted()
    {
        return The.gameLogic.cells.Cast<Cell>().Where(c => c.candy != null && c.candy.IsLockedSoft()).Select(c => c.ToString()).ToList();
    }

    /// <summary>
    /// The HUD line, such as "Score 30  Moves 10  Target 1000", with Moves or Time as the level's
    /// limit.
    /// </summary>
    static string Hud()
    {
        return GameGuiJelly.instance.text;
    }

    // Job 4
    [Fact]
    public void CampaignWinFiresBonusRocketsKeepsTheBestScoreAndRewardsTheFirstCompletion()
    {
        var progress = Progress.CreateDefaultSave();
        Play.Start(Play.Level("Rn Rn\nRn Rn", moves: 5, score: 100), GameKind.Campaign, progress);
        // Starting a campaign level takes a life, 5 in the default save down to 4, until the win
        // below gives it back.
        Assert.Equal(4, progress.lives);
        Play.Press("Play");
        Play.Tap(0, 0);     // 10+20+30+40 = 100 wins with 4 moves left: 4 rockets on the empty board
        var popup = Assert.IsType<WinLevelPopup>(Play.Popup());
        // Each unused move becomes a rocket worth ScoresSetup.SugarChashMove; the saved best of
        // 500 shows that these four add 400.
        Assert.Equal(100 + 4 * ScoresSetup.SugarChashMove, (int)The.gameLogic.score);
        Assert.Equal(500, progress.campaigns[Campaign.Main].levelProgress[0].MaxScores);
        Assert.Equal(1, (int)progress.campaigns[Campaign.Main].maxUnlockedLevelIndex);
        Assert.Equal(3, ProgressLogic.GetStars(The.level));
        Assert.EndsWith("Stars 3", popup.text);
        Assert.Equal(5, progress.lives);
        // The default save's 20 rubies plus 3 for the first completion.
        Assert.Equal(20 + 3, progress.rubies);

        // won again with a lower score: the best stays, the life comes back, no rubies the second time
        Play.Start(Play.Level("Rn Rn\nRn Rn", moves: 1, score: 100), GameKind.Campaign, progress);
        Play.Press("Play");
        Play.Tap(0, 0);
        Assert.IsType<WinLevelPopup>(Play.Popup());
        // With one move the winning tap uses it, so no rockets add to the 100.
        Assert.Equal(100, (int)The.gameLogic.score);
        Assert.Equal(500, progress.campaigns[Campaign.Main].levelProgress[0].MaxScores);
        Assert.Equal(5, progress.lives);
        Assert.Equal(23, progress.rubies);
    }

    // Job 5
    [Theory]
    [InlineData(1, typeof(SpellPopup), "Use", 20)]
    [InlineData(0, typeof(BuySpellPopup), "Buy", 20 - ScoresSetup.SpellPrice)]
    public void MovesOutTheBoosterOwnedOrBoughtGivesTenMoves(int owned, Type offer, string button, int rubies)
    {
        // One move: the tap burns the two reds for 10+20 = 30 points and runs out of moves. With
        // an AddMoves booster owned the offer is to use it, else to buy it for
        // ScoresSetup.SpellPrice of the default 20 rubies; either way it is spent at once and the
        // HUD shows 10 moves.
        Play.Start(Play.Level("Rn Rn\nGn Bn", moves: 1));
        The.progress.boosters[SpellKind.AddMoves] = owned;
        Play.Tap(0, 0);
        Assert.IsType(offer, Play.Popup());
        Play.Press(button);
        Assert.Null(Play.Popup());
        Assert.Equal("Score 30  Moves 10  Target 1000", Hud());
        Assert.Equal(0, GlobalLogic.GetBoosterCount(SpellKind.AddMoves));
        Assert.Equal(rubies, The.progress.rubies);
    }

    [Fact]
    public void MovesOutShortOfRubiesIsRefusedAndCloseLosesRaisingTheNextMoveLimit()
    {
        // two pairs a column, neighbours never of one colour: ten taps at the bottom, right first so nothing slides
        const string board = "Rn Gn Rn Gn Rn\nRn Gn Rn Gn Rn\nBn Yn Bn Yn Bn\nBn Yn Bn Yn Bn";
        var progress = Progress.CreateDefaultSave();
        Play.Start(Play.Level(board, score: 100000), GameKind.Campaign, progress);
        Play.Press("Play");
        // Set after Play, so when moves run out nothing can be used or bought.
        progress.boosters[SpellKind.AddMoves] = 0;
        progress.rubies = 0;
        foreach (int column in new[] { 4, 4, 3, 3, 2, 2, 1, 1, 0, 0 })
        {
            Play.Tap(column, 3);
        }
        // The ten taps use the limit of ten moves, which brings the offer to buy AddMoves.
        Assert.IsType<BuySpellPopup>(Play.Popup());
        Play.Press("Buy");
        // With no rubies the purchase is refused, and a popup of the same type comes back showing
        // the NotEnoughRubies text.
        var offer = Assert.IsType<BuySpellPopup>(Play.Popup());
        Assert.Equal(Localization.Get("NotEnoughRubies"), offer.text);
        Play.Press("Close");
        var lose = Assert.IsType<LoseLevelPopup>(Play.Popup());
        Assert.Contains("Out of moves!", lose.text);
        Assert.Equal(Localization.Get("LevelFailed") + "\n" + The.level.GetLostTargetText(LostCondition.MovesOut), lose.text);
        // The loss is recorded once, against level 0.
        Assert.Equal(1, progress.campaigns[Campaign.Main].levelProgress[0].TimesFailed);

        Play.Start(Play.Level(board, score: 100000), GameKind.Campaign, progress);
        Play.Press("Play");
        // After one failure the same level starts with 11 moves, one more than the ten before.
        Assert.Equal("Score 0  Moves 11  Target 100000", Hud());
    }

    // the burst reaching the target wins instead
    [Theory]
    [InlineData(WinCondition.Scores, typeof(SpellPopup))]
    [InlineData(WinCondition.DestroyTargetItems, typeof(WinLevelPopup))]
    public void MovesOutBurstsTheBombsLeftBeforeTheOffer(WinCondition win, Type popup)
    {
        // One move and one bomb, at column 2, row 1. After the last move the bomb bursts before
        // any offer: under Scores the AddMoves offer still follows, while a one-bomb destroy
        // target is met by the burst and wins.
        Play.Start(Play.Level("Rn Rn Yn\nGn Bn -b", win, moves: 1, targets: new ItemCount { ItemKind = ItemKind.Bomb, Color = ColorKind.None, Count = 1 }));
        Play.Tap(0, 0);
        Assert.IsType(popup, Play.Popup());
        Assert.Equal(0, Play.Count(ItemKind.Bomb));
    }

    // no possible move: the top visible row is cleared until the bottom shows, then the refused cross rocket loses;
    // a harvest in the row to clear loses at once
    [Theory]
    [InlineData("Gn Rn", typeof(BuySpellPopup), LostCondition.NoPossibleMoves)]
    [InlineData("Gh Rn", typeof(LoseLevelPopup), LostCondition.HarvestDroped)]
    public void NoPossibleMoveClearsTheTopRowThenLoses(string top, Type offer, LostCondition condition)
    {
        // The rows below the top alternate Rn Gn and Gn Rn, so no two touching cells share a
        // colour and no move exists; with the top row that makes ten rows.
        var rows = Enumerable.Range(1, 9).Select(i => i % 2 == 0 ? "Gn Rn" : "Rn Gn");
        var progress = Progress.CreateDefaultSave();
        // No rockets owned, so the rescue is an offer to buy one, which Close refuses.
        progress.boosters[SpellKind.Rocket] = progress.boosters[SpellKind.CrossRocket] = 0;
        Play.Start(Play.Level(top + "\n" + string.Join("\n", rows)), GameKind.Campaign, progress);
        Play.Press("Play");
        Play.Wait(3);
        Assert.IsType(offer, Play.Popup());
        if (offer == typeof(BuySpellPopup))
        {
            Assert.Equal("..", Play.At(0, 0));
            // Row 0 is burned and the visible rows move down by one, to 1 through 9.
            Assert.Equal((1, 9), (The.gameLogic.minVisibleRow, The.gameLogic.maxVisibleRow));
            Play.Press("Close");
        }
        var lose = Assert.IsType<LoseLevelPopup>(Play.Popup());
        // The lose text ends with the condition's own lost text: no possible moves, or the dropped
        // harvest.
        Assert.EndsWith(The.level.GetLostTargetText(condition), lose.text);
    }

    // Job 4's other conditions: the targets burned, or shown when the generator makes them
    [Theory]
    [InlineData(WinCondition.DestroyTargetItems, ItemKind.Normal)]
    [InlineData(WinCondition.ShowTargetItems, ItemKind.Bomb)]
    public void TargetConditionWins(WinCondition win, ItemKind kind)
    {
        // Two targets: two red normals to destroy, or two bombs to show; one tap burns both reds,
        // and the refill after it brings the generator's bombs.
        var level = Play.Level("Rn Rn\nGn Bn", win, targets: new ItemCount { ItemKind = kind, Color = kind == ItemKind.Normal ? ColorKind.Red : ColorKind.None, Count = 2 });
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.Bomb, ColorKind = ColorKind.Random, Count = 2, Interval = 1 });
        Play.Start(level);
        // No popup before the tap, so the win comes from the move, not from the start.
        Assert.Null(Play.Popup());
        Play.Tap(0, 0);
        Assert.IsType<WinLevelPopup>(Play.Popup());
    }

    [Fact]
    public void TimeOutWithAddTimeRefusedLoses()
    {
        // No moves and a time limit of three seconds: only the clock can end this level.
        Play.Start(Play.Level("Rn Gn\nGn Rn", moves: 0, time: 3));
        Play.Wait(3);
        Play.Idle();
        Assert.IsType<SpellPopup>(Play.Popup());
        // Closing the AddTime offer refuses the extra time and loses.
        Play.Press("Close");
        var lose = Assert.IsType<LoseLevelPopup>(Play.Popup());
        Assert.Contains("Out of time!", lose.text);
        Assert.Equal(Localization.Get("LevelFailed") + "\n" + The.level.GetLostTargetText(LostCondition.TimeOut), lose.text);
    }

    // Job 6. AirBalloon burns every red; Rocket clears column 1; CrossRocket row 2 and column 2; Killer the obstacle only
    [Theory]
    [InlineData(SpellKind.AirBalloon, "Rn Gn Rn\nGn Rn Gn", 0, 0, ".. .. ..|Gn Gn Gn")]
    [InlineData(SpellKind.Rocket, "Rn Gn\nGn Rn", 1, 1, "Rn ..|Gn ..")]
    [InlineData(SpellKind.CrossRocket, "Rn Gn Rn\nGn Rn Gn\nRn Gn Rn", 2, 2, ".. .. ..|Rn Gn ..|Gn Rn ..")]
    [InlineData(SpellKind.Killer, "Rn Gn\nBn Ro", 1, 1, "Rn ..|Bn Gn")]
    public void TappedBoosterBurnsItsCellsAndIsSpent(SpellKind spell, string board, int column, int row, string after)
    {
        // Each booster starts at one, its button arms it and the tap picks the cell. Rocket at (1,
        // 1) clears column 1 and nothing falls into it; Killer at (1, 1) removes Ro and the Gn
        // above falls into its place.
        Play.Start(Play.Level(board));
        Play.Booster(spell);
        Play.Tap(column, row);
        Assert.Equal(after, Board());
        Assert.Equal(0, GlobalLogic.GetBoosterCount(spell));
    }

    // AddTime: 60 + 30 - 10 s left; TimeFreeze: the 10 s count as 5
    [Theory]
    [InlineData(SpellKind.AddMoves, 10, 0, "Score 0  Moves 20  Target 1000")]
    [InlineData(SpellKind.AddTime, 0, 60, "Score 0  Time 80  Target 1000")]
    [InlineData(SpellKind.TimeFreeze, 0, 60, "Score 0  Time 55  Target 1000")]
    public void LimitBoosterChangesTheHudAndIsSpent(SpellKind spell, int moves, int time, string hud)
    {
        // With moves 0 the HUD shows the time, else the moves; ten seconds of waiting spend no
        // moves, so AddMoves turns 10 into 20.
        Play.Start(Play.Level("Rn Gn\nGn Rn", moves: moves, time: time));
        Play.Booster(spell);
        Play.Wait(10);
        Assert.Equal(hud, Hud());
        Assert.Equal(0, GlobalLogic.GetBoosterCount(spell));
    }

    // the lock gone, the green beside it slides into its cell; with no lock the Key is cancelled, not spent
    [Theory]
    [InlineData(SpellKind.MeshMaster, "Rn* Gn\nGn Rn*", "Rn Gn|Gn Rn", 0)]
    [InlineData(SpellKind.Key, "-l Gn\nGn Rn", "Gn ..|Gn Rn", 0)]
    [InlineData(SpellKind.Key, "Rn Gn\nGn Rn", "Rn Gn|Gn Rn", 1)]
    public void BoardBoosterClearsCagesOrLocksAndIsSpentOnlyWhenUsed(SpellKind spell, string board, string after, int left)
    {
        // These boosters act on the button alone, with no cell to tap; the Key removes the lock at
        // (0, 0).
        Play.Start(Play.Level(board));
        Play.Booster(spell);
        Assert.Equal(after, Board());
        Assert.Equal(left, GlobalLogic.GetBoosterCount(spell));
        // No tap is left pending afterwards, even when the Key was cancelled.
        Assert.Null(The.gameLogic.CustomTouch);
    }

    [Fact]
    public void BoosterButtonWithNoneLeftOpensTheBuyPopup()
    {
        Play.Start(Play.Level("Rn Gn\nGn Rn"));
        The.progress.boosters[SpellKind.Killer] = 0;
        // With none left the button opens the purchase instead of arming the booster.
        Play.Booster(SpellKind.Killer);
        var offer = Assert.IsType<BuySpellPopup>(Play.Popup());
        Assert.Equal("Buy Killer for 10 rubies?", offer.text);
        Play.Press("Buy");
        Assert.Null(Play.Popup());
        // The bought booster is counted but not armed, so no custom tap waits.
        Assert.Equal(1, GlobalLogic.GetBoosterCount(SpellKind.Killer));
        Assert.Null(The.gameLogic.CustomTouch);
    }

    [Fact]
    public void BurningMoreThanTheStarsPerRefillGivesATemporaryRocketSpentFirst()
    {
        // Sixteen connected reds, refilled by the generator with reds, so each tap at (0, 3) burns
        // the whole board.
        var level = Play.Level("Rn Rn Rn Rn\nRn Rn Rn Rn\nRn Rn Rn Rn\nRn Rn Rn Rn", score: 100000);
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.Normal, ColorKind = ColorKind.Red, Count = 100, Interval = 1 });
        Play.Start(level);
        The.progress.boosters[SpellKind.Rocket] = 0;
        Play.Tap(0, 3);
        // The 16 candies of the first tap are not enough for the rocket.
        Assert.Equal(0, GlobalLogic.GetBoosterCount(SpellKind.Rocket));
        Play.Tap(0, 3);     // 32 candies burned > ScoresSetup.StarPerRefillSpell
        Assert.Equal(1, GlobalLogic.GetBoosterCount(SpellKind.Rocket));
        // The earned rocket is counted by GetBoosterCount but not saved in progress.
        Assert.Equal(0, The.progress.boosters[SpellKind.Rocket]);
        Play.Booster(SpellKind.Rocket);
        Play.Tap(3, 3);
        // Using it brings the count back to 0 and leaves the saved 0 as it was.
        Assert.Equal(0, GlobalLogic.GetBoosterCount(SpellKind.Rocket));
        Assert.Equal(0, The.progress.boosters[SpellKind.Rocket]);
    }

    // Job 7
    [Fact]
    public void IdleBoardMarksABurnableChainTheBestForTheDeveloper()
    {
        // Five pairs: red and green on row 0, blue and yellow on row 1, purple on row 2; the Yn
        // and Gn of row 2 touch no cell of their colour.
        const string board = "Rn Rn Gn Gn\nBn Bn Yn Yn\nYn Gn Pn Pn";
        Play.Start(Play.Level(board), GameKind.None, null);
        // a random one of the board's five chains (seed 0 picks the yellow pair), marked whole
        Assert.Contains(string.Join(" ", Hinted()), new[] { "0x0 1x0", "2x0 3x0", "0x1 1x1", "2x1 3x1", "2x2 3x2" });

        Play.Start(Play.Level(board), GameKind.None, null, developer: true);
        Assert.Equal(new[] { "2x2", "3x2" }, Hinted());     // the lowest chain scores best
    }

    [Fact]
    public void IdleBoardWithNoChainMarksTheRocketButton()
    {
        // No two neighbours share a colour, so there is no chain, and the hint falls on the rocket
        // button, whose one rocket is shown with !.
        Play.Start(Play.Level("Rn Gn Bn\nGn Bn Rn\nBn Rn Gn"), GameKind.None, null);
        Assert.Equal("Rocket 1 !", BoosterButton.buttons.First(b => b.spell == SpellKind.Rocket).text);
    }

    [Fact]
    public void BotPlaysTheLevelToTheWinUsingTheRefillRocket()
    {
        // No move limit and a target of 200 with candies generated, so play can go on until the
        // score is reached.
        Play.Start(Play.Level("Rn Rn Gn\nBn Bn Gn\nGn Yn Yn", moves: 0, score: 200, generate: true), GameKind.None, null, bot: true);
        // At most 240 half-second waits, 120 s of game time, stopping at the first popup.
        for (int i = 0; i < 240 && Play.Popup() == null; i++)
        {
            Play.Wait(0.5f);
        }
        Assert.IsType<WinLevelPopup>(Play.Popup());
        Assert.Equal(0, The.progress.boosters[SpellKind.Rocket]);
    }

    // Job 9
    [Fact]
    public void CheatKeysChangeSpeedWealthBoostersAutoPlayAndLimits()
    {
        Play.Start(Play.Level("Rn Rn Gn\nBn Bn Gn", moves: 10));
        // Cheats are turned on only after the start; the F11 test below shows the keys do nothing
        // without them.
        GlobalSetup.cheats = true;
        Play.Keys(KeyCode.KeypadPlus);
        // Keypad plus raises the time scale to 1.5, and keypad minus brings it back to 1.
        Assert.Equal(1.5f, Time.timeScale, 4);
        Play.Keys(KeyCode.KeypadMinus);
        Assert.Equal(1f, Time.timeScale, 4);
        Engine.PressKeys(KeyCode.LeftShift);
        Engine.Frame(1f / 30);
        // Shift held for one frame slows time to 0.1 for that frame only.
        Assert.Equal(0.1f, Time.timeScale, 4);
        Engine.Frame(1f / 30);
        Assert.Equal(1f, Time.timeScale, 4);

        Play.Keys(KeyCode.F8);
        // F8 adds 1000 to the default 20 rubies.
        Assert.Equal(1020, The.progress.rubies);
        Play.Keys(KeyCode.F7);
        // F7 sets every booster but None to two.
        Assert.All(Enum.GetValues(typeof(SpellKind)).Cast<SpellKind>().Where(s => s != SpellKind.None),
            s => Assert.Equal(2, GlobalLogic.GetBoosterCount(s)));

        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            // F2 writes its report to standard error, captured here and restored in finally.
            Play.Keys(KeyCode.F2);
        }
        finally
        {
            Console.SetError(error);
        }
        // Nothing is locked on the idle board.
        Assert.Contains("Locked count = 0", log.ToString());

        Play.Keys(KeyCode.F12);
        Play.Keys(KeyCode.F12);     // on and off: a tap burns its chain only
        Play.Tap(0, 0);
        Assert.Equal("Gn .. ..|Bn Bn Gn", Board());
        Play.Keys(KeyCode.F12);     // on: after the tap the auto player burns the greens brought together
        Play.Tap(0, 1);
        Play.Wait(1);
        Assert.Equal(".. .. ..|.. .. ..", Board());

        // Alt with F11 sets the moves to 0 and, unlike F11 alone, brings no popup.
        Play.Keys(KeyCode.LeftAlt, KeyCode.F11);
        Assert.Contains("Moves 0 ", Hud());
        Assert.Null(Play.Popup());
    }

    [Fact]
    public void CheatF11WinsOnlyWithCheatsOn()
    {
        Play.Start(Play.Level("Rn Gn\nGn Rn", moves: 2));
        // Without cheats F11 does nothing; once they are on, it wins.
        Play.Keys(KeyCode.F11);
        Play.Idle();
        Assert.Null(Play.Popup());
        GlobalSetup.cheats = true;
        Play.Keys(KeyCode.F11);
        Play.Idle();
        Assert.IsType<WinLevelPopup>(Play.Popup());
    }

    // Job 15
    [Fact]
    public void PauseAndUnpauseSetPaused()
    {
        Play.Start(Play.Level("Rn Gn\nGn Rn"));
        // Pause and Unpause are static and act on The.gameLogic of the level just started.
        GameLogic.Pause();
        Assert.True(The.gameLogic.Paused);
        GameLogic.Unpause();
        Assert.False(The.gameLogic.Paused);
    }
}
