/*
 * Popup that offers one more booster of a spell for ScoresSetup.SpellPrice rubies. Buy adds the
 * booster and closes the popup when the rubies can be spent; otherwise the popup stays open and
 * shows a not-enough-rubies message.
 */
using System;

public class BuySpellPopup : IngamePopup
{
    private SpellKind spell;

    public static void ShowPopup(SpellKind spell, bool noMoves, Action onFinish)
    {
        Show<BuySpellPopup>(string.Format(Localization.Get("BuySpell"), spell, ScoresSetup.SpellPrice), onFinish).spell = spell;
    }

    public void Buy()
    {
        if (Wealth.Consume(WealthType.RUBIES, ScoresSetup.SpellPrice, TransactionType.BuySpell))
        {
            GlobalLogic.AddBoosterCount(spell, 1);
            Hide();
        }
        else
        {
            text = Localization.Get("NotEnoughRubies");
        }
    }

    public void Close()
    {
        Hide();
    }
}
