/*
 * Lazily loads key=value lines from the "Localization" text resource on the first lookup and
 * caches them; unknown keys come back unchanged. LanguageUtils picks singular or plural forms and
 * formats durations from these texts.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    private static Dictionary<string, string> texts;

    public static string Get(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                int i = line.IndexOf('=');
                // Lines without "=" or starting with it are ignored, and later duplicates
                // overwrite earlier ones. A trailing carriage return is trimmed, and a literal
                // backslash-n becomes a newline.
                if (i > 0)
                {
                    texts[line.Substring(0, i)] = line.Substring(i + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
        }
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}

public static class LanguageUtils
{
    public static string GetUnits(int count, string key)
    {
        string[] forms = Localization.Get(key).Split('|');
        // Forms are split on "|": a count of 1 uses the first form, any other count the last. So
        // "second|seconds" gives "seconds" for 0 and 2.
        return count == 1 ? forms[0] : forms[forms.Length - 1];
    }

    public static string GetUnits(int count, string key, string format)
    {
        return string.Format(format, count, GetUnits(count, key));
    }

    public static string ToFullStringTime(int seconds)
    {
        // With such forms, 125 gives "2 minutes 5 seconds", 120 gives "2 minutes" and 45 gives "45
        // seconds".
        int minutes = seconds / 60;
        seconds %= 60;
        if (minutes == 0)
        {
            return GetUnits(seconds, "Seconds", "{0} {1}");
        }
        string text = GetUnits(minutes, "Minutes", "{0} {1}");
        return seconds == 0 ? text : text + " " + GetUnits(seconds, "Seconds", "{0} {1}");
    }
}
