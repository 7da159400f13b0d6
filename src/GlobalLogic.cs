/*
 * Booster bookkeeping over two pools: saved counts in The.progress.boosters and temporary counts
 * kept only for the session. Reads add the two pools, spending drains the temporary pool first,
 * and every change refreshes the buttons. The class also scales level limits by past failures and
 * grants level rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GlobalLogic
{
    private static Dictionary<SpellKind, int> tempBoosters = new Dictionary<SpellKind, int>();

    private static int Get(Dictionary<SpellKind, int> counts, SpellKind spell)
    {
        int count;
        // A missing key leaves count at 0.
        counts.TryGetValue(spell, out count);
        return count;
    }

    public static int GetBoosterCount(SpellKind spell)
    {
        return Get(The.progress.boosters, spell) + Get(tempBoosters, spell);
    }

    public static void AddTempBooster(SpellKind spell, int count)
    {
        tempBoosters[spell] = Get(tempBoosters, spell) + count;
        BoosterButton.UpdateAllButtons();
    }

    public static void ClearTempBoosters()
    {
        tempBoosters.Clear();
    }

    public static void AddBoosterCount(SpellKind spell, int count)
    {
        if (count < 0)
        {
            // Example: with 2 temporary boosters and a count of -5, 2 come from the temporary pool
            // and the saved count drops by 3. Positive counts go straight to the saved pool.
            int temp = Get(tempBoosters, spell);
            int spent = Mathf.Min(temp, -count);
            tempBoosters[spell] = temp - spent;
            count += spent;
        }
        The.progress.boosters[spell] = Get(The.progress.boosters, spell) + count;
        BoosterButton.UpdateAllButtons();
    }

    public static bool CanCastNow(SpellKind spell)
    {
        return GetBoosterCount(spell) > 0 && The.gameLogic.IsSpellAvailable(spell);
    }

    public static int GetLimitUsingDynamicDifficulty(LevelConfig level, int limit)
    {
        LevelProgress progress;
        The.progress.campaigns[level.Campaign].levelProgress.TryGetValue(level.Index, out progress);
        int failed = progress != null ? progress.TimesFailed : 0;
        // Adds 10% per failure, capped at five failures, with integer division. A limit of 20
        // after 3 failures gives 26; after 7 failures it gives 30.
        return limit + limit * Mathf.Min(failed, 5) / 10;
    }

    public static void UpdateTimesFailed()
    {
        ProgressLogic.GetLevelProgress(The.level.Campaign, The.level.Index).TimesFailed++;
    }

    public static void ApplyReward(LevelConfig level, bool firstTime)
    {
        if (!Wealth.IsPremiumAccount())
        {
            Wealth.Add(WealthType.LIVES, 1, TransactionType.LevelReward);
        }
        if (firstTime)
        {
            // Rubies equal the stars from the saved best score, so the level must already be
            // recorded as completed; otherwise GetStars returns 0.
            Wealth.Add(WealthType.RUBIES, ProgressLogic.GetStars(level), TransactionType.LevelReward);
        }
    }

    public static void Cheats()
    {
        if (GlobalSetup.cheats && Utils.GetKeyDown(KeyCode.F7))
        {
            foreach (SpellKind spell in Enum.GetValues(typeof(SpellKind)))
            {
                if (spell != SpellKind.None)
                {
                    AddBoosterCount(spell, 1);
                }
            }
        }
    }
}
