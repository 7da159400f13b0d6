/*
 * Base for candies whose color is fixed at placement. The color is stored before the cell-binding
 * ManualStart runs, so GetColor already returns it when the game logic is notified.
 */
using UnityEngine;

public abstract class BaseColorCandy : CandyObject
{
    private ColorKind color;

    public void ManualStart(Cell cell, ColorKind color)
    {
        this.color = color;
        ManualStart(cell);
    }

    public override ColorKind GetColor()
    {
        return color;
    }
}
