/*
 * Base class for the object placed under a cell's candy. ManualStart names the object after its
 * type, the cell coordinates and a running counter, links it to the cell and adds touch handling.
 * Kill clears the cell's link to it and then destroys it.
 */
using UnityEngine;

public abstract class CellContent : MonoBehaviour
{
    internal Cell cell;

    private static int nameIndex = 0;

    public abstract void OnCandyKilled();
    public abstract bool CanMove();
    public abstract void OnNeighbourKilled();
    public abstract void  ClearContent();
    public abstract int GetEstimatedScore();
    public abstract int GetNeighbourEstimatedScore();

    public virtual void ManualStart(Cell cell)
    {
        name = string.Format("{0} ({1}x{2}){3}", GetType().Name, cell.column, cell.row, nameIndex++);
        this.cell = cell;
        gameObject.AddComponent<CellContentTouch>();
    }

    public virtual void Kill()
    {
        cell.content = null;
        Destroy(gameObject);
    }
}
