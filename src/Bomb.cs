/*
 * Colorless piece that can be activated and explodes. Activating it schedules activation of each
 * candy found among its eight neighbours, then kills itself through the base coroutine.
 */
using System.Collections;
using UnityEngine;

public class Bomb : CandyObject
{
    public override ItemKind GetKind()
    {
        return ItemKind.Bomb;
    }

    public override ColorKind GetColor()
    {
        return ColorKind.Random;
    }

    public override bool CanBeActivatedInternal()
    {
        return true;
    }

    public override bool CanExplode()
    {
        return true;
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        foreach (var xy in GameLogic.Neighbours8)
        {
            CandyObject candy = Cell.GetNeighbour(xy.x, xy.y);
            // A neighbour lookup can return null, for an empty or missing cell, and that position
            // is skipped.
            if (candy != null)
            {
                The.gameLogic.ScheduleActivation(candy);
            }
        }
        return base.ActivateCoroutine(scores, burnKind, pathLength, index, x2count);
    }
}
