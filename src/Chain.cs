/*
 * Tracks the player's current chain. A press flood-fills the visible neighbouring candies that can
 * be activated together with the pressed one and highlights them. A release on a member burns the
 * group and counts a move. The static lists are shared state: chain is cleared after every
 * release, and selected mirrors chain for highlighting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Chain
{
    internal static List<CandyObject> selected = new List<CandyObject>();
    internal static List<CandyObject> chain = new List<CandyObject>();

    public static void Start(CandyObject candy)
    {
        // A new chain starts only when none is in progress.
        if (chain.Count == 0 && candy.Cell.IsVisible() && candy.CanBeActivated())
        {
            The.gameLogic.CancelHint();
            chain = CalculateComponent(candy);
            UpdateSelection();
        }
    }

    public static List<CandyObject> CalculateComponent(CandyObject candy)
    {
        var processed = new List<CandyObject>();
        var comp = new List<CandyObject>();

        // A candy that can be activated alone forms a one-element group without searching its
        // neighbours.
        if (candy.CanBeActivatedOne())
        {
            comp.Add(candy);
        }
        else
        {
            CalculateComponentRecursively(candy, candy, processed, comp);
        }
        return comp;
    }

    static void CalculateComponentRecursively(CandyObject origin, CandyObject candy, List<CandyObject> processed, List<CandyObject> component)
    {
        if (candy == null || processed.Contains(candy) || !candy.Cell.IsVisible())
        {
            return;
        }
        // Marked processed before the activation test, so a candy that fails is not retested from
        // another neighbour.
        processed.Add(candy);
        // A candy that does not match the origin stops the search along this path; only matching
        // candies spread it further.
        if (!candy.CanBeActivated(origin))
        {
            return;
        }
        component.Add(candy);
        foreach (var xy in GameLogic.Neighbours4)
        {
            var nextCandy = candy.Cell.GetNeighbour(xy.x, xy.y);
            CalculateComponentRecursively(origin, nextCandy, processed, component);
        }
    }

    public static void Finish(CandyObject candy)
    {
        CheckAndBurn(candy);
        UpdateSelection();
        The.gameLogic.ResetHintTimer();
    }

    public static void CheckAndBurn(CandyObject current)
    {
        int x2count;
        bool canBurn = CanBurnChain(chain, current, out x2count);
        if (canBurn)
        {
            int count = chain.Count;
            // A single candy fires only if it can be activated. Longer chains pass each member the
            // chain length, its 1-based position and the x2 count; for example, three candies get
            // positions 1, 2 and 3 with length 3.
            if (count == 1 && chain[0].CanBeActivated())
            {
                chain[0].ActivateOne();
                The.gameLogic.MakeMove();
            }
            else if (count >= 2)
            {
                for (int i = 0; i < chain.Count; i++)
                {
                    chain[i].Activate(count, BurnKind.Direct, i + 1, x2count);
                }
                The.gameLogic.MakeMove();
                SoundFxManager.instance.KillChain();
            }
        }
        else if (chain.Count == 1 && chain[0] is NormalCandy)
        {
            SoundUtils.PlaySound(SoundFxManager.instance.FailToMatch, 1);
        }
        // Cleared whether or not anything burned, so the next press can start a new chain.
        chain.Clear();
    }

    public static bool CanBurnChain(List<CandyObject> chain, CandyObject current, out int x2count)
    {
        bool ret = false;
        x2count = 0;
        foreach (var candy in chain)
        {
            ret |= (candy == current);
            if (candy.IsX2())
            {
                x2count++;
            }
        }
        // The release must land on a chain member. Then either two or more members, or a single
        // member that can be activated alone, allow the burn.
        return ret && (chain.Count >= 2 || (chain.Count == 1 && chain[0].CanBeActivatedOne()));
    }

    public static bool IsEmpty()
    {
        return chain.Count == 0;
    }

    /// <summary>
    /// Turns off highlighting on the old selection before copying the chain, so a cleared chain
    /// leaves nothing highlighted.
    /// </summary>
    static void UpdateSelection()
    {
        foreach (var candy in selected)
        {
            candy.Selected = false;
        }
        selected = new List<CandyObject>(chain);
        foreach (var candy in selected)
        {
            candy.Selected = true;
        }
    }
}
