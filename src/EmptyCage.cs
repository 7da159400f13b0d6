/*
 * Colorless piece that reports through CanMoveInternal that it cannot move. It cannot be activated
 * directly, but it reacts when a neighbour is killed.
 */
using UnityEngine;

public class EmptyCage : CandyObject
{
    public override ItemKind GetKind()
    {
        return ItemKind.EmptyCage;
    }

    public override ColorKind GetColor()
    {
        return ColorKind.Random;
    }

    public override bool CanMoveInternal()
    {
        return false;
    }

    public override bool CanBeKilledWithKiller()
    {
        return true;
    }
}
