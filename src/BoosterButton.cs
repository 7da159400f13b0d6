/*
 * One on-screen button per spell, kept in a static registry that each instance joins in Awake. The
 * static setters change every button with a matching spell and then rebuild all labels. A click
 * opens the buy popup when no boosters are left, cancels a selected cast, or casts the spell when
 * input is free and no popup is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterButton : MonoBehaviour
{
    public static List<BoosterButton> buttons = new List<BoosterButton>();

    public SpellKind spell;
    internal bool selected;
    internal string text;
    private float progress;
    private bool animating;

    void Awake()
    {
        buttons.Add(this);
    }

    public static void UpdateAllButtons()
    {
        // Destroyed buttons compare equal to null under Unity's object equality, so they are
        // pruned before labels are rebuilt.
        buttons.RemoveAll(button => button == null);
        foreach (BoosterButton button in buttons)
        {
            // Example: Rocket with 2 boosters, selected, at progress 0.456 reads "Rocket 2 * 46%".
            button.text = button.spell + " " + GlobalLogic.GetBoosterCount(button.spell) + (button.animating ? " !" : string.Empty) + (button.selected ? " *" : string.Empty) +
                (button.progress > 0 ? " " + Mathf.RoundToInt(button.progress * 100) + "%" : string.Empty);
        }
    }

    public static void SetBoosterState(SpellKind spell, bool selected)
    {
        foreach (BoosterButton button in buttons)
        {
            if (button.spell == spell)
            {
                button.selected = selected;
            }
        }
        UpdateAllButtons();
    }

    public static void SetBoosterProgress(SpellKind spell, float progress)
    {
        foreach (BoosterButton button in buttons)
        {
            if (button.spell == spell)
            {
                button.progress = progress;
            }
        }
        UpdateAllButtons();
    }

    public static void AnimateBoosterButton(SpellKind spell)
    {
        foreach (BoosterButton button in buttons)
        {
            if (button.spell == spell)
            {
                button.animating = true;
                // Cancelling first restarts the timer, so the marker clears two seconds after the
                // latest call.
                button.CancelInvoke("StopAnimating");
                button.Invoke("StopAnimating", 2f);
            }
        }
        UpdateAllButtons();
    }

    void StopAnimating()
    {
        animating = false;
        UpdateAllButtons();
    }

    public void OnClick()
    {
        CancelInvoke("StopAnimating");
        StopAnimating();
        if (GlobalLogic.GetBoosterCount(spell) == 0)
        {
            BuySpellPopup.ShowPopup(spell, false, null);
        }
        else if (selected)
        {
            The.gameLogic.UnCastBooster();
        }
        else if (!The.gameLogic.IsInputLocked() && !IngamePopup.PopupsShown())
        {
            The.gameLogic.CastBooster(spell);
        }
    }
}
