/*
 * A colored obstacle. Its color is stored by the two-argument ManualStart before the base start
 * runs. Any activation kills it outright, and its kill plays a destruction sound before the base
 * effect. Killers can always remove it.
 */
using System.Collections;
using UnityEngine;

public class Obstacle : CandyObject
{
    private ColorKind color;

    public void ManualStart(Cell cell, ColorKind color)
    {
        this.color = color;
        ManualStart(cell);
    }

    public override ItemKind GetKind()
    {
        return ItemKind.Obstacle;
    }

    public override ColorKind GetColor()
    {
        return color;
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        Kill(false);
        yield break;
    }

    protected override void KillEffect()
    {
        SoundUtils.PlaySound(SoundFxManager.instance.DestroyObstacle, 1);
        base.KillEffect();
    }

    public override bool CanBeKilledWithKiller()
    {
        return true;
    }
}
