/*
 * Relays mouse presses and releases on a cell's content to the candy in that cell through
 * SendMessage, so touching the cell acts like touching its candy.
 */
using UnityEngine;

public class CellContentTouch : MonoBehaviour
{
    CellContent cellContent;
    bool choosen = false;
    bool selected = false;
    int sx, sy;

    Vector3 originPosition;

    void Start()
    {
        cellContent = GetComponent<CellContent>();
    }

    internal void OnMouseDown()
    {
        if (The.gameLogic.IsInputLocked() || IngamePopup.PopupsShown())
        {
            return;
        }

        // Unlike CandyObjectTouch, a custom handler returning false blocks the press here, and
        // returning true lets it through.
        if (The.gameLogic.CustomTouch != null && !The.gameLogic.CustomTouch(cellContent.cell))
        {
            return;
        }
        if (cellContent.cell.candy != null)
        {
            cellContent.cell.candy.SendMessage("OnMouseDown");
        }
    }

    /// <summary>
    /// The release skips the input-lock and popup checks, and is forwarded whenever the cell has a
    /// candy.
    /// </summary>
    internal void OnMouseUp()
    {
        if (cellContent.cell.candy != null)
        {
            cellContent.cell.candy.SendMessage("OnMouseUp");
        }
    }
}
