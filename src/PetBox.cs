/*
 * A colored box. When killed, it schedules one Harvest item of its own color on its column's
 * generator, marked as coming from its cell. It also plays its own clear sound.
 */
using UnityEngine;

public class PetBox : ColorCandy
{
    public override ItemKind GetKind()
    {
        return ItemKind.PetBox;
    }

    protected override void OnCandyKilled(bool direct)
    {
        The.gameLogic.ScheduleGenerator(Cell.column, new ItemCount(){Color = GetColor(),ItemKind = ItemKind.Harvest, Count = 1, fromCell = Cell});
        base.OnCandyKilled(direct);
    }

    protected override void KillEffect()
    {
        SoundUtils.PlaySound(SoundFxManager.instance.ClearPetBox, 1);
        base.KillEffect();
    }
}
