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

    [System.NonSerialized]
    internal int Generated;

    public static ItemGeneratorConfig DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new ItemGeneratorConfig();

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

        result.Count = (int)source.GetLong("Count");

        result.Interval = (int)source.GetLong("Interval");

        return result;
    }

    public JsonObject SerializeJson()
    {
        var s15 = new JsonObject();
        s15.Add("_t", "ItemGeneratorConfig");
        s15.Add("ItemKind", this.ItemKind.ToString().EncodeNonAsciiCharacters());
        s15.Add("ColorKind", this.ColorKind.ToString().EncodeNonAsciiCharacters());
        s15.Add("Count", this.Count);
        s15.Add("Interval", this.Interval);

        return s15;
    }
}
