/*
 * Plays a level headless from text commands. Command-line flags and a level file set up the game
 * scene, then each line read from standard input goes to Run, which acts by clicks, messages,
 * reflection or keys. After a command that acted, WaitUntilIdle lets the game settle and Print
 * shows the board, HUD, boosters and popups. Game time moves only through Engine.Frame in
 * FrameLength steps, and every loop ends once Application.loadedLevel is no longer 0.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host example: does Unity's part (mode, scene, frames, input) and prints what the game shows
/// </summary>
public static class Program
{
    const float FrameLength = 1f / 30f;
    /// <summary>
    /// Indexed by a candy's ColorKind value in CellText; a value beyond either end is clamped to
    /// the first or last character.
    /// </summary>
    const string Colors = "-RGBYPO-";

    public static int Main(string[] args)
    {
        // Any argument that is not a flag is taken as the level path, so with several the last one
        // wins; with none the built-in level resource is loaded.
        string levelPath = null;
        foreach (var arg in args)
        {
            switch (arg)
            {
                case "--campaign": The.gameKind = GameKind.Campaign; break;
                case "--bot": GlobalSetup.bot = true; break;
                case "--cheats": GlobalSetup.cheats = true; break;
                case "--developer": GlobalSetup.developer = true; break;
                default: levelPath = arg; break;
            }
        }
        var json = levelPath != null ? File.ReadAllText(levelPath) : Resources.Load<TextAsset>("Levels/Level01").text;
        var level = GameScene.LoadLevel(json);
        if (level == null)
        {
            Console.WriteLine((levelPath ?? "The level") + " is not a level.");
            return 1;
        }
        if (The.gameKind == GameKind.Campaign)
        {
            The.nextLevel = level;
            The.progress = Progress.CreateDefaultSave();
        }
        GameScene.Build(level);
        // This first frame runs even when WaitUntilIdle stops at once because a popup is already
        // shown.
        Engine.Frame(FrameLength);
        WaitUntilIdle(30f);
        Print();

        string line;
        while (Application.loadedLevel == 0 && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // Only a command that acted, with Run returning true, is followed by a wait and a new
            // print.
            if (Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                WaitUntilIdle(30f);
                Print();
            }
        }
        return 0;
    }

    /// <summary>
    /// Each case checks its word count in its when clause, so a malformed command falls through to
    /// the usage line and returns false.
    /// </summary>
    static bool Run(string[] words)
    {
        if (words.Length == 0)
        {
            return false;
        }
        switch (words[0])
        {
            case "tap" when words.Length == 3 && int.TryParse(words[1], out int column) && int.TryParse(words[2], out int row):
                var cell = The.gameLogic.GetCell(column, row);
                if (cell == null)
                {
                    Console.WriteLine("no such cell");
                    return false;
                }
                // The click goes to the candy's object, else to the cell content's object, else to
                // none, at the holder's position plus the cell's local position.
                var target = cell.candy != null ? cell.candy.gameObject : cell.content != null ? cell.content.gameObject : null;
                Engine.Click(target, The.gameLogic.CandiesHolder.position + cell.localPosition);
                RunFrames(2);
                return true;
            case "booster" when words.Length == 2:
                // The SpellKind name must match exactly, case included; b && skips destroyed
                // buttons through Unity's object test.
                var button = BoosterButton.buttons.FirstOrDefault(b => b && b.spell.ToString() == words[1]);
                if (button == null)
                {
                    Console.WriteLine("no such booster");
                    return false;
                }
                button.SendMessage("OnClick");
                return true;
            case "press" when words.Length == 2:
                var popup = IngamePopup.shown.LastOrDefault();
                var method = popup == null ? null : Buttons(popup).FirstOrDefault(m => m.Name == words[1]);
                if (method == null)
                {
                    Console.WriteLine("no such button");
                    return false;
                }
                method.Invoke(popup, null);
                return true;
            case "key" when words.Length == 2:
                // alt, shift and ctrl stand for the left keys, so alt+F11 gives LeftAlt and F11;
                // other names are matched ignoring case.
                var keys = words[1].Split('+').Select(k => k == "alt" ? "LeftAlt" : k == "shift" ? "LeftShift" : k == "ctrl" ? "LeftControl" : k);
                if (!keys.All(k => Enum.TryParse<KeyCode>(k, true, out _)))
                {
                    Console.WriteLine("no such key");
                    return false;
                }
                Engine.PressKeys(keys.Select(k => Enum.Parse<KeyCode>(k, true)).ToArray());
                RunFrames(2);
                return true;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // The frame count is truncated, so a value under one frame, or a negative one,
                // runs no frame.
                RunFrames((int)(seconds / FrameLength));
                return true;
            default:
                Console.WriteLine("commands: tap C R, booster NAME, press BUTTON, key NAME, wait S");
                return false;
        }
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count && Application.loadedLevel == 0; i++)
        {
            Engine.Frame(FrameLength);
        }
    }

    /// <summary>
    /// Stops after two idle frames in a row or after seconds of game time (30 s is 900 frames), and
    /// before any further frame once the scene is left or a popup is shown.
    /// </summary>
    static void WaitUntilIdle(float seconds)
    {
        int idleFrames = 0;
        for (float t = 0; t < seconds && idleFrames < 2 && Application.loadedLevel == 0 && !IngamePopup.PopupsShown(); t += FrameLength)
        {
            Engine.Frame(FrameLength);
            idleFrames = The.gameLogic.cells != null && !The.gameLogic.IsInputLocked() && The.gameLogic.IsUnlocked() ? idleFrames + 1 : 0;
        }
    }

    /// <summary>
    /// Buttons are the public parameterless instance methods declared on the popup's own class;
    /// IsSpecialName drops property accessors.
    /// </summary>
    static MethodInfo[] Buttons(IngamePopup popup)
    {
        return popup.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(m => m.GetParameters().Length == 0 && !m.IsSpecialName).ToArray();
    }

    static void Print()
    {
        if (Application.loadedLevel != 0)
        {
            Console.WriteLine("The game scene was left.");
            return;
        }
        var logic = The.gameLogic;
        for (int row = 0; row < The.level.numberOfRows; row++)
        {
            var line = new StringBuilder(string.Format("{0,2} ", row));
            for (int column = 0; column < The.level.numberOfColumns; column++)
            {
                line.Append(CellText(logic.GetCell(column, row))).Append(' ');
            }
            if (row < logic.minVisibleRow || row > logic.maxVisibleRow)
            {
                line.Append(" (hidden)");
            }
            Console.WriteLine(line.ToString().TrimEnd());
        }
        Console.WriteLine(GameGuiJelly.instance.text);
        Console.WriteLine("Boosters: " + string.Join(", ", BoosterButton.buttons.Where(b => b).Select(b => b.text)));
        foreach (var popup in IngamePopup.shown)
        {
            Console.WriteLine("[" + popup.GetType().Name + "] " + popup.text.Replace("\n", " / "));
            Console.WriteLine("  buttons: " + string.Join(", ", Buttons(popup).Select(m => m.Name)));
        }
    }

    /// <summary>
    /// Three characters: ## for an unavailable cell, .. for an empty one, else colour, kind and
    /// marker. An X2 candy shows 2 as its kind; the marker is * for a cage, ahead of ! for a
    /// soft-locked candy.
    /// </summary>
    static string CellText(Cell cell)
    {
        if (!cell.cellConfig.isAvalable)
        {
            return "## ";
        }
        var candy = cell.candy;
        if (candy == null)
        {
            return ".. ";
        }
        var color = Colors[Mathf.Clamp((int)candy.GetColor(), 0, Colors.Length - 1)];
        var kind = candy.IsX2() ? '2' : "-n2hbklzspaoed"[(int)candy.GetKind()];
        return string.Concat(color, kind, candy.cage ? '*' : candy.IsLockedSoft() ? '!' : ' ');
    }
}
