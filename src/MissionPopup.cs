/*
 * Popup that shows the level's full target text; Play hides it, which runs onStart.
 */
using System;

public class MissionPopup : IngamePopup
{
    public static void ShowPopup(LevelConfig level, Action onStart)
    {
        Show<MissionPopup>(level.GetFullTargetText(), onStart);
    }

    public void Play()
    {
        Hide();
    }
}
