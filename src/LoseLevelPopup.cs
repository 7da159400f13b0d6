/*
 * Popup that shows the failure message plus the text for the lost condition; Close hides it and
 * runs the callback.
 */
using System;

public class LoseLevelPopup : IngamePopup
{
    public static void ShowPopup(LostCondition condition, Action onClose)
    {
        Show<LoseLevelPopup>(Localization.Get("LevelFailed") + "\n" + The.level.GetLostTargetText(condition), onClose);
    }

    public void Close()
    {
        Hide();
    }
}
