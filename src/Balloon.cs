/*
 * Candy that, once activated, splash-activates every visible candy of its own color and then dies
 * through the base kill coroutine. A neighbour's kill can also set it off.
 */
using System.Collections;
using UnityEngine;

public class Balloon : BaseColorCandy
{
    public override ItemKind GetKind()
    {
        return ItemKind.Balloon;
    }

    public override bool CanBeKilledWithKiller()
    {
        return true;
    }

    public static void ActivateCandiesWithColor(ColorKind color)
    {
        foreach (var candy in The.gameLogic.GetVisibleCandies())
        {
            if (candy.GetColor() == color)
            {
                candy.Activate(1, BurnKind.Splash);
            }
        }
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        // Runs before the base kill, while this candy still reports its color. Its own entry does
        // nothing, because BurnCoroutine has already set its burned flag; the exception is a candy
        // that still has a cage, which loses the cage instead.
        ActivateCandiesWithColor(GetColor());
        return base.ActivateCoroutine(scores, burnKind, pathLength, index, x2count);
    }
}
