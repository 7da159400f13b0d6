using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays a level the way the host does: GameScene builds it, the engine stand-in runs frames of 1/30 s
/// </summary>
public static class Play
{
    /// <summary>
    /// A letter's index here is cast to ColorKind, so the order must match that enum; "-" stands
    /// for Random and is not cast.
    /// </summary>
    const string Colors = "-RGBYPO";
    /// <summary>
    /// A letter's index here is cast to ItemKind, so this order must follow the enum exactly.
    /// </summary>
    const string Kinds = "-n2hbklzspaoed";

    /// <summary>A level from rows of the host's board letters, e.g. "Rn Rn Gn", ".." empty, "##" no cell, "*" caged</summary>
    public static LevelConfig Level(string board, WinCondition win = WinCondition.Scores, int moves = 10, int time = 0,
        int score = 1000, bool generate = false, params ItemCount[] targets)
    {
        var level = new GameObject("Level").AddComponent<LevelConfig>();
        // Removing empty entries lets cells be separated by several spaces, and the board is
        // trimmed so blank edge lines add no rows.
        level.rows = board.Trim().Split('\n').Select(line => new Row { cells = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(Cell).ToList() }).ToList();
        level.numberOfRows = level.rows.Count;
        // The column count comes from the first row only.
        level.numberOfColumns = level.rows[0].cells.Count;
        level.numberOfColours = 4;
        level.generateNormalCandies = generate;
        level.WinCondition = win;
        level.MoveLimit = moves;
        level.TimeLimit = time;
        level.TargetScore = score;
        level.TargetCandies = targets.ToList();
        level.Campaign = Campaign.Main;
        return level;
    }

    static CellConfig Cell(string text)
    {
        // "##" marks the cell unavailable, and a trailing "*" cages whatever starts there.
        var cell = new CellConfig { isAvalable = text != "##", cage = text.EndsWith("*"), startItem = ItemKind.None };
        // ".." and "##" keep ItemKind.None and get no start colour.
        if (text[0] != '.' && text[0] != '#')
        {
            cell.startColor = text[0] == '-' ? ColorKind.Random : (ColorKind)Colors.IndexOf(text[0]);
            cell.startItem = (ItemKind)Kinds.IndexOf(text[1]);
        }
        return cell;
    }

    public static GameLogic Start(LevelConfig level, GameKind kind = GameKind.None, Progress progress = null, bool bot = false, bool developer = false)
    {
        // The scene and these statics outlive a test, so each is reset before building, or popups,
        // buttons and chain links from the previous test would remain.
        Engine.Reset();
        IngamePopup.shown.Clear();
        BoosterButton.buttons.Clear();
        Chain.chain.Clear();
        PintHelper.WasHacked = false;
        GlobalSetup.cheats = false;
        GlobalSetup.bot = bot;
        GlobalSetup.developer = developer;
        The.gameKind = kind;
        The.nextLevel = level;
        The.progress = progress ?? Progress.CreateDefaultSave();
        GameScene.Build(level);
        Idle();
        return The.gameLogic;
    }

    /// <summary>Runs frames until the board is ready and input free, a popup is open or the time is out</summary>
    public static void Idle(float seconds = 30f)
    {
        int idleFrames = 0;
        // At most 30 s, or 900 frames, are run. The loop stops at once when a popup is already
        // shown, and also stops once the loaded level is no longer 0.
        for (float t = 0; t < seconds && idleFrames < 2 && !IngamePopup.PopupsShown() && Application.loadedLevel == 0; t += 1f / 30)
        {
            Engine.Frame(1f / 30);
            // The counter goes back to 0 on any busy frame, so two quiet frames in a row are
            // needed to finish.
            idleFrames = The.gameLogic.cells != null && !The.gameLogic.IsInputLocked() && The.gameLogic.IsUnlocked() ? idleFrames + 1 : 0;
        }
    }

    public static void Wait(float seconds)
    {
        // Float steps of 1/30 mean the number of frames run is only about seconds × 30.
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            Engine.Frame(1f / 30);
        }
    }

    public static void Tap(int column, int row)
    {
        var cell = The.gameLogic.GetCell(column, row);
        // An empty cell is clicked through its content object, at the cell's world position under
        // CandiesHolder.
        var target = cell.candy != null ? cell.candy.gameObject : cell.content.gameObject;
        Engine.Click(target, The.gameLogic.CandiesHolder.position + cell.localPosition);
        // Wait runs frames even while a popup is open, where Idle would run none, so the click is
        // handled either way.
        Wait(2f / 30);
        Idle();
    }

    public static void Keys(params KeyCode[] keys)
    {
        Engine.PressKeys(keys);
        Wait(2f / 30);
    }

    public static void Booster(SpellKind spell)
    {
        // First throws if no button has this spell.
        BoosterButton.buttons.First(b => b.spell == spell).SendMessage("OnClick");
        Idle();
    }

    public static IngamePopup Popup()
    {
        return IngamePopup.shown.LastOrDefault();
    }

    /// <summary>Presses a button of the top popup, as the host's "press"</summary>
    public static void Press(string button)
    {
        var popup = Popup();
        // The button name must match a public method of the popup's own type.
        popup.GetType().GetMethod(button).Invoke(popup, null);
        Idle();
    }

    /// <summary>The host's two letters of a cell: colour and kind, ".." empty</summary>
    public static string At(int column, int row)
    {
        var candy = The.gameLogic.GetCell(column, row).candy;
        // The colour value is taken mod 7 to fit the table; for example, a value of 9 reads as
        // index 2, "G".
        return candy == null ? ".." : string.Concat(Colors[(int)candy.GetColor() % 7], Kinds[(int)candy.GetKind()]);
    }

    public static int Count(ItemKind kind)
    {
        return The.gameLogic.cells.Cast<Cell>().Count(c => c.candy != null && c.candy.GetKind() == kind);
    }
}
