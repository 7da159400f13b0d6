/*
 * Describes what an item generator makes (kind, colour, count and interval) and turns it into a
 * JSON object and back by the same rules as ItemCount.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class ItemGeneratorConfig
{
    public ItemKind ItemKind;
    public ColorKind ColorKind;
    public int Count;
    public int Interval;

    /// <summary>
    /// Excluded from both serializations, so it is 0 in every freshly deserialized config.
    /// </summary>
    [System.NonSerialized]
    internal int Generated;

    public static ItemGeneratorConfig DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new ItemGeneratorConfig();

        // An empty string, or a name that fails to parse (which is logged), leaves the kind at
        // None.
        result.ItemKind = ItemKind.None;
        try
        {
            var str = source.GetString("ItemKind").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.ItemKind = (ItemKind)Enum.Parse(typeof(ItemKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        // Unlike ItemCount, a colour that is empty or fails to parse falls back to Random, not
        // None.
        result.ColorKind = ColorKind.Random;
        try
        {
            var str = source.GetString("ColorKind").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.ColorKind = (ColorKind)Enum.Parse(typeof(ColorKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        // Count and Interval are read as whole numbers and cast to int.
        result.Count = (int)source.GetLong("Count");

        result.Interval = (int)source.GetLong("Interval");

        return result;
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        // The _t entry names the type in the written object; DeserializeJson does not read it.
        result.Add("_t", "ItemGeneratorConfig");
        result.Add("ItemKind", this.ItemKind.ToString().EncodeNonAsciiCharacters());
        result.Add("ColorKind", this.ColorKind.ToString().EncodeNonAsciiCharacters());
        result.Add("Count", this.Count);
        result.Add("Interval", this.Interval);

        return result;
    }
}
