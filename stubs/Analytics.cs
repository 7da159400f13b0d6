// Stand-in for the analytics services (screen hits and level statistics): logs what they would send.
using UnityEngine;

public static class ZenmerexHelper
{
    public static void SendAppScreenHit(string screen, string details)
    {
        Debug.Log("Analytics screen hit: " + screen + " " + details);
    }
}

public static class LevelStat
{
    public static void CollectLevelStat(int score, int stars, string details, bool completed, bool replay, int usedBoosters)
    {
        Debug.Log(string.Format("Analytics level stat: score {0}, stars {1}, {2}, completed {3}, replay {4}, boosters {5}",
            score, stars, details, completed, replay, usedBoosters));
    }
}
