/*
 * A spring that, when activated alone, splash-activates every candy in its row and then kills
 * itself with its own sound.
 */
using UnityEngine;

public class Spring : CandyObject
{
    bool activatedSpring = false;

    public override ItemKind GetKind()
    {
        return ItemKind.Spring;
    }

    public override ColorKind GetColor()
    {
        return ColorKind.Random;
    }

    public override void ActivateOne()
    {
        // The row sweep includes the spring's own cell, and this flag makes any repeated
        // ActivateOne return at once.
        if (activatedSpring)
        {
            return;
        }
        activatedSpring = true;
        // Columns run from 0 to the level's column count minus one, and empty cells are skipped.
        for (int i = 0; i < The.level.numberOfColumns; i++)
        {
            Cell cell = The.gameLogic.GetCell(i, Cell.row);
            if (cell.candy != null)
            {
                cell.candy.Activate(1, BurnKind.Splash, 0, 0);
            }
        }
        Kill(false);
    }

    public override bool CanBeActivatedInternal()
    {
        return true;
    }

    protected override void KillEffect() 
    {
        SoundUtils.PlaySound(SoundFxManager.instance.Spring, 1);
        base.KillEffect();
    }
}
