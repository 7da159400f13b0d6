/*
 * Shows a three-line win message: a localized title, the score, and the stars
 * ProgressLogic.GetStars gives the current level for that score.
 */
using System;

public class WinLevelPopup : IngamePopup
{
    public static void ShowPopup(Action onClose)
    {
        int score = The.gameLogic.score;
        Show<WinLevelPopup>(string.Format("{0}\n{1} {2}\n{3} {4}", Localization.Get("LevelComplete"), Localization.Get("Score"), score,
            Localization.Get("Stars"), ProgressLogic.GetStars(The.level, score)), onClose);
    }

    public void Close()
    {
        Hide();
    }
}
