/*
 * Forwards mouse presses on a candy to Chain. A press starts a chain unless input is locked, a
 * popup is open, or a custom touch handler returns true; a release finishes the chain.
 */
using UnityEngine;

public class CandyObjectTouch : MonoBehaviour
{
    internal CandyObject candy;
    bool choosen = false;
    bool selected = false;
    int sx, sy;

    void Start()
    {
        candy = GetComponent<CandyObject>();
    }

    internal void OnMouseDown()
    {
        if (The.gameLogic.IsInputLocked() || IngamePopup.PopupsShown())
        {
            return;
        }
        if (The.gameLogic.CustomTouch != null && The.gameLogic.CustomTouch(candy.Cell))
        {
            return;
        }
        Chain.Start(candy);
    }

    void OnMouseUp()
    {
        Chain.Finish(candy);
    }
}
