/*
 * Shows a localized prompt for one spell; Use casts that spell through the shared game logic and
 * hides, while Close only hides.
 */
using System;

public class SpellPopup : IngamePopup
{
    private SpellKind spell;

    public static void ShowPopup(SpellKind spell, Action onClose, bool fromMenu, bool free)
    {
        Show<SpellPopup>(string.Format(Localization.Get("UseSpell"), spell), onClose).spell = spell;
    }

    public void Use()
    {
        The.gameLogic.CastBooster(spell);
        Hide();
    }

    public void Close()
    {
        Hide();
    }
}
