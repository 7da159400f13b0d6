/*
 * A plain colored candy. When activated on a path of length one, it plays the single-stone sound
 * and then hands off to the color candy's activation.
 */
using System.Collections;
using UnityEngine;

public class NormalCandy : ColorCandy
{
    public override ItemKind GetKind()
    {
        return ItemKind.Normal;
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        if (pathLength == 1)
        {
            SoundUtils.PlaySound(SoundFxManager.instance.SingleStone, 1);
        }
        return base.ActivateCoroutine(scores, burnKind, pathLength, index, x2count);
    }
}
