/*
 * A colored obstacle that never falls and ignores activation, because its coroutine ends at once.
 * Killers cannot remove it. Its color is stored by the two-argument ManualStart before the base
 * start runs.
 */
using System.Collections;
using UnityEngine;

public class StaticObstacle : CandyObject
{
    private ColorKind color;

    public void ManualStart(Cell cell, ColorKind color)
    {
        this.color = color;
        ManualStart(cell);
    }

    public override bool CanMoveInternal()
    {
        return false; // Should not fall down
    }

    public override ItemKind GetKind()
    {
        return ItemKind.StaticObstacle;
    }

    public override ColorKind GetColor()
    {
        return color;
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        yield break;
    }

    public override bool CanBeKilledWithKiller()
    {
        return false;
    }
}
