/*
 * Converts campaign progress to and from JSON. The data is a map from level index to
 * LevelProgress, plus the highest unlocked level index. Deserialize and Serialize wrap the
 * JsonObject methods, and each map entry is handed to LevelProgress. Each field is bracketed by a
 * PintHelper.PushMemberName/PopMemberName pair, with nested pairs for map keys and LevelProgress
 * fields, so pushes and pops stay balanced on both paths.
 */
using System;
using Boomlagoon.JSON;

/// <summary>
/// Class for storing all progress on all campaigns levels
/// </summary>
public class CampaignProgress
{
    /// <summary>
    /// Keyed by level index. On load, the keys come from the JSON property names, parsed back to
    /// int.
    /// </summary>
    public DictionaryFixed<int, LevelProgress> levelProgress = new DictionaryFixed<int, LevelProgress>();
    
    /// <summary>
    /// Written with EncryptForSave and read back with pint.Parse, so the JSON value is not the
    /// plain number.
    /// </summary>
    public pint maxUnlockedLevelIndex = 0;

    public static CampaignProgress Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static CampaignProgress DeserializeJson(JsonObject source)
    {
        // A null object returns null rather than an empty progress.
        if (source == null)
        {
            return null;
        }
        var result = new CampaignProgress();

        PintHelper.PushMemberName("levelProgress");
        var levelProgress = source.GetObject("levelProgress");
        if (levelProgress != null)
        {
            // If "levelProgress" is absent, the empty map from the field initializer stays; if it
            // is present, a fresh map replaces it.
            result.levelProgress = new DictionaryFixed<int, LevelProgress>();
            foreach (var key in levelProgress)
            {
                int levelIndex;
                // Leading '+' signs are stripped, so "+5" and "5" both give 5. A key that still
                // fails to parse yields 0, because TryParse sets its out value to 0 and the result
                // is not checked.
                int.TryParse(key.Key.TrimStart(new[] { '+' }), out levelIndex);
                // The parsed index is pushed, not the raw key, so the LevelProgress member names
                // nest under it.
                PintHelper.PushMemberName(levelIndex.ToString());
                var progress = LevelProgress.DeserializeJson(key.Value.Obj);
                PintHelper.PopMemberName();
                result.levelProgress.Add(levelIndex, progress);
            }
        }
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("maxUnlockedLevelIndex");
        result.maxUnlockedLevelIndex = pint.Parse(source.GetValue("maxUnlockedLevelIndex"));
        PintHelper.PopMemberName();

        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        // The "_t" tag is written on save but never read by DeserializeJson.
        result.Add("_t", "CampaignProgress");

        PintHelper.PushMemberName("levelProgress");
        if (this.levelProgress != null)
        {
            var levelProgress = new JsonObject();
            foreach (var key in this.levelProgress)
            {
                // Keys are written from the int index, so "+5" read from old data is saved back as
                // "5".
                PintHelper.PushMemberName(key.Key.ToString());
                levelProgress.Add(key.Key.ToString(), key.Value.SerializeJson());
                PintHelper.PopMemberName();
            }
            result.Add("levelProgress", levelProgress);
        }
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("maxUnlockedLevelIndex");
        result.Add("maxUnlockedLevelIndex", this.maxUnlockedLevelIndex.EncryptForSave());
        PintHelper.PopMemberName();

        return result;
    }
}

/// <summary>
/// Level progress
/// </summary>
public class LevelProgress
{
    /// <summary>
    /// Max score earned on level
    /// </summary>
    public int MaxScores;

    /// <summary>
    /// How many times player fail level, but try again
    /// </summary>
    public int TimesFailed;

    public LevelProgress()
    {
    }

    public LevelProgress(int maxScores)
    {
        this.MaxScores = maxScores;
    }

    public static LevelProgress Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static LevelProgress DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new LevelProgress();

        PintHelper.PushMemberName("MaxScores");
        // The JSON long is narrowed to int with a plain cast, the same as TimesFailed below.
        result.MaxScores = (int)source.GetLong("MaxScores");
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("TimesFailed");
        result.TimesFailed = (int)source.GetLong("TimesFailed");
        PintHelper.PopMemberName();
        
        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        result.Add("_t", "LevelProgress");

        PintHelper.PushMemberName("MaxScores");
        result.Add("MaxScores", this.MaxScores);
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("TimesFailed");
        result.Add("TimesFailed", this.TimesFailed);
        PintHelper.PopMemberName();

        return result;
    }
}
