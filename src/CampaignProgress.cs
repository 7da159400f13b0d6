using System;
using Boomlagoon.JSON;

/// <summary>
/// Class for storing all progress on all campaigns levels
/// </summary>
public class CampaignProgress
{
    public DictionaryFixed<int, LevelProgress> levelProgress = new DictionaryFixed<int, LevelProgress>();
    
    public pint maxUnlockedLevelIndex = (pint)0;

    public static CampaignProgress Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static CampaignProgress DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new CampaignProgress();

        PintHelper.PushMemberName("levelProgress");
        var s15 = source.GetObject("levelProgress");
        if (s15 != null)
        {
            result.levelProgress = new DictionaryFixed<int, LevelProgress>();
            foreach (var key in s15)
            {
                int e15key;
                int.TryParse(key.Key.TrimStart(new[] { '+' }), out e15key);
                PintHelper.PushMemberName(e15key.ToString());
                var v15 = LevelProgress.DeserializeJson(key.Value.Obj);
                PintHelper.PopMemberName();
                result.levelProgress.Add(e15key, v15);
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
        var s15 = new JsonObject();
        s15.Add("_t", "CampaignProgress");

        PintHelper.PushMemberName("levelProgress");
        if (this.levelProgress != null)
        {
            var sq15 = new JsonObject();
            foreach (var key in this.levelProgress)
            {
                PintHelper.PushMemberName(key.Key.ToString());
                ((JsonObject)sq15).Add(key.Key.ToString(), ((LevelProgress)key.Value).SerializeJson());
                PintHelper.PopMemberName();
            }
            s15.Add("levelProgress", sq15);
        }
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("maxUnlockedLevelIndex");
        s15.Add("maxUnlockedLevelIndex", this.maxUnlockedLevelIndex.EncryptForSave());
        PintHelper.PopMemberName();

        return s15;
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
        var s15 = new JsonObject();
        s15.Add("_t", "LevelProgress");

        PintHelper.PushMemberName("MaxScores");
        s15.Add("MaxScores", (long)this.MaxScores);
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("TimesFailed");
        s15.Add("TimesFailed", (long)this.TimesFailed);
        PintHelper.PopMemberName();

        return s15;
    }
}
