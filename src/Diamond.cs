/*
 * Harvest candy that reports the Diamond kind; it is collected the same way HarvestCandy is.
 */
using UnityEngine;

public class Diamond : HarvestCandy
{
    public override ItemKind GetKind()
    {
        return ItemKind.Diamond;
    }
}
