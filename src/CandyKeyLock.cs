/*
 * Key and Lock pieces. A key starts in a box, which burning the key destroys. A boxed key cannot
 * be activated but can be removed by a killer. Once the box is gone, activating the key kills
 * every visible Lock and then the key itself. Locks never move and resist killers.
 */
using System.Collections;
using UnityEngine;

public class Key : CandyObject
{
    public GameObject box; // Cage

    public override ItemKind GetKind()
    {
        return ItemKind.Key;
    }

    public override ColorKind GetColor()
    {
        return ColorKind.Random;
    }

    /// <summary>
    /// Burning only destroys the box and leaves the key on the board.
    /// </summary>
    protected override IEnumerator ActivateCoroutine(bool scores, BurnKind burnKind, int pathLength, int index, int x2count)
    {
        SoundUtils.PlaySound(SoundFxManager.instance.FreeKey, 1);

        Destroy(box);

        yield break;
    }

    public override bool CanBeActivatedInternal()
    {
        return box == null;
    }

    /// <summary>
    /// While the box is still present, the key is killed without unlocking anything.
    /// </summary>
    public override void ActivateOne()
    {
        if (box == null)
        {
            SoundUtils.PlaySound(SoundFxManager.instance.UseKey, 1);

            UnlockAllLocks();
        }
        Kill(false);
    }

    /// <summary>
    /// Returns how many locks were killed.
    /// </summary>
    public static int UnlockAllLocks()
    {
        var ret = 0;
        foreach (var candy in The.gameLogic.GetVisibleCandies())
        {
            if (candy is Lock)
            {
                candy.Kill(false);
                ret++;
            }
        }
        return ret;
    }

    public static void UnlockAllKeys()
    {
        foreach (var candy in The.gameLogic.GetVisibleCandies())
        {
            if (candy is Key)
            {
                candy.Kill(false);
            }
        }
    }

    /// <summary>
    /// A key with no cell below it, or resting directly on a lock, is splash-activated.
    /// </summary>
    protected override void CheckHarvest()
    {
        if (Cell.Down == null || Cell.Down.candy is Lock)
        {
            Activate(1, BurnKind.Splash, 0, 0);
        }
    }

    public override bool CanBeKilledWithKiller()
    {
        return box != null;
    }
}

public class Lock : CandyObject
{
    public override ItemKind GetKind()
    {
        return ItemKind.Lock;
    }

    public override ColorKind GetColor()
    {
        return ColorKind.Random;
    }

    public override bool CanMoveInternal()
    {
        return false; // Locked candies should not fall down
    }

    public override bool CanBeKilledWithKiller()
    {
        return false;
    }
}
