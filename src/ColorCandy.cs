/*
 * Colored candy that can be activated. Its coroutine waits index frames, so candies later in a
 * chain burn later; it then adds a score and kills itself through the base coroutine.
 */
using System.Collections;
using UnityEngine;

public abstract class ColorCandy : BaseColorCandy
{
    public override bool CanBeActivatedInternal()
    {
        return true;
    }

    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        for (int i = 0; i < index; i++)
        {
            yield return null;
        }
        if (scores)
        {
            // Each x2 step doubles the score: a base of 10 with x2count 2 adds 40.
            The.gameLogic.AddScore(ScoresSetup.CandyScore << x2count, gameObject, GetColor());
        }
        yield return StartCoroutine(base.ActivateCoroutine(scores, burnKind, pathLength, index, x2count));
    }
}
