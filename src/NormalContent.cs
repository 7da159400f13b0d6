/*
 * Cell content with no behaviour: movement is allowed, kill and neighbour callbacks do nothing,
 * and it adds 0 to score estimates.
 */
using UnityEngine;

public class NormalContent : CellContent
{
    public override void OnCandyKilled()
    {
    }

    public override bool CanMove()
    {
        return true;
    }

    public override void OnNeighbourKilled()
    {
    }

    public override void ClearContent()
    {
    }

    public override int GetEstimatedScore()
    {
        return 0;
    }

    public override int GetNeighbourEstimatedScore()
    {
        return 0;
    }
}
