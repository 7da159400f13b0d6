/*
 * Colored candy collected on a collector cell. CheckHarvest, reached through CheckBurn once the
 * candy is Ready, reports the collection and then kills the candy as a non-direct kill.
 */
using UnityEngine;

public class HarvestCandy : BaseColorCandy
{
    public override ItemKind GetKind()
    {
        return ItemKind.Harvest;
    }

    protected override void CheckHarvest()
    {
        if (Cell.collector)
        {
            The.gameLogic.OnHarvestCollected(this);
            Kill(false);
        }
    }
}
