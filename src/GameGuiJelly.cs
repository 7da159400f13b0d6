/*
 * Text HUD singleton. Sync builds one line from the score, remaining moves, remaining time and the
 * win-condition target; Update calls it every frame, but only on time-limited levels once cells
 * exist. AnimateStar places a marker at the candy, destroys it after half a second, and schedules
 * onArrive after 500 ms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameGuiJelly : MonoBehaviour
{
    public static GameGuiJelly instance;

    internal string text;
    private WinCondition winCondition;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (The.gameLogic.cells != null && The.level.IsTimeLimit)
        {
            Sync();
        }
    }

    public void SetWinCondition(WinCondition condition)
    {
        winCondition = condition;
    }

    public void Sync()
    {
        GameLogic game = The.gameLogic;
        List<string> parts = new List<string> { Localization.Get("Score") + " " + (int)game.score };
        if (The.level.IsMoveLimit)
        {
            // Remaining moves are the limit minus moves used, so 20 and 7 show 13.
            parts.Add(Localization.Get("HudMoves") + " " + ((int)game.MoveLimit - (int)game.moves));
        }
        if (The.level.IsTimeLimit)
        {
            // Rounded up and floored at zero: a limit of 60 with 12.3 s passed shows 48, and once
            // the limit is passed it shows 0.
            parts.Add(Localization.Get("HudTime") + " " + Math.Max(0, (int)Math.Ceiling((int)game.TimeLimit - (float)game.passedTime)));
        }
        switch (winCondition)
        {
            case WinCondition.Scores:
                parts.Add(Localization.Get("Target") + " " + The.level.TargetScore);
                break;
            case WinCondition.DestroyTargetItems:
            case WinCondition.CollectTargetItems:
            case WinCondition.ShowTargetItems:
                foreach (ItemCount item in The.level.TargetCandies)
                {
                    // Kind and color are joined with no space, as in "HarvestRed 3"; negative
                    // counts show as 0.
                    parts.Add(item.ItemKind + "" + item.Color + " " + Math.Max(0, item.Count));
                }
                break;
        }
        text = string.Join("  ", parts.ToArray());
    }

    public static void AnimateStar(int blocks, CandyObject candy, Action onArrive)
    {
        GameObject star = new GameObject("Star");
        star.transform.position = candy.transform.position;
        Destroy(star, 0.5f);
        UIUtils.SetTimeout(onArrive, 500);
    }
}
