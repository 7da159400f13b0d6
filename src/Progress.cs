/*
 * Save data for lives, rubies, booster counts and progress per campaign, plus helpers that record
 * completions and derive star ratings. A new save starts with 5 lives, 20 rubies, one booster of
 * every spell and an empty progress entry for each campaign.
 */
using System;
using UnityEngine;

public class Progress
{
    public int lives;
    public int rubies;
    public DictionaryFixed<SpellKind, int> boosters = new DictionaryFixed<SpellKind, int>();
    public DictionaryFixed<Campaign, CampaignProgress> campaigns = new DictionaryFixed<Campaign, CampaignProgress>();

    public static Progress CreateDefaultSave()
    {
        Progress progress = new Progress { lives = 5, rubies = 20 };
        foreach (SpellKind spell in Enum.GetValues(typeof(SpellKind)))
        {
            if (spell != SpellKind.None)
            {
                progress.boosters[spell] = 1;
            }
        }
        foreach (Campaign campaign in Enum.GetValues(typeof(Campaign)))
        {
            progress.campaigns[campaign] = new CampaignProgress();
        }
        return progress;
    }
}

public static class ProgressLogic
{
    public static bool IsLevelCompleted(LevelConfig level)
    {
        // With a maxUnlockedLevelIndex of 3, levels 0 to 2 count as completed.
        return level.Index < (int)The.progress.campaigns[level.Campaign].maxUnlockedLevelIndex;
    }

    public static void SetLevelCompleted(Campaign campaign, int index, int score)
    {
        CampaignProgress progress = The.progress.campaigns[campaign];
        LevelProgress level = GetLevelProgress(campaign, index);
        // Keeps the best score and only ever raises the unlock index, so replaying an earlier
        // level never locks later ones.
        level.MaxScores = Mathf.Max(level.MaxScores, score);
        progress.maxUnlockedLevelIndex = Mathf.Max((int)progress.maxUnlockedLevelIndex, index + 1);
    }

    internal static LevelProgress GetLevelProgress(Campaign campaign, int index)
    {
        DictionaryFixed<int, LevelProgress> levels = The.progress.campaigns[campaign].levelProgress;
        LevelProgress level;
        if (!levels.TryGetValue(index, out level))
        {
            // Creates and stores an empty entry on first access, so callers can modify the
            // returned object directly.
            level = levels[index] = new LevelProgress();
        }
        return level;
    }

    public static int GetStars(LevelConfig level)
    {
        if (!IsLevelCompleted(level))
        {
            return 0;
        }
        return GetStars(level, The.progress.campaigns[level.Campaign].levelProgress[level.Index].MaxScores);
    }

    public static int GetStars(LevelConfig level, int score)
    {
        // Completion alone gives one star. With a target of 1000 and factors 1.5 and 2, a score of
        // 1499 gives 1 star, 1500 gives 2 and 2000 gives 3.
        int stars = 1;
        if (score >= level.TargetScore * level.secondStarKoef)
        {
            stars++;
        }
        if (score >= level.TargetScore * level.thirdStarKoef)
        {
            stars++;
        }
        return stars;
    }
}
