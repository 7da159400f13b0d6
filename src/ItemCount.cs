/*
 * Holds an item kind, colour and count and turns it into a JSON object and back, writing enum
 * names with non-ASCII characters escaped and unescaping them on reading.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class ItemCount
{
    public ItemKind ItemKind;
    public ColorKind Color;
    public int Count;

    /// <summary>
    /// Left out of both Unity serialization and the JSON, so a deserialized copy has no cell.
    /// </summary>
    [System.NonSerialized]
    internal Cell fromCell;

    /// <summary>
    /// Counts down but stops at zero; at zero nothing changes.
    /// </summary>
    public void Decrease()
    {
        if (Count > 0)
        {
            Count--;
        }
    }

    public override string ToString()
    {
        return ItemKind + " " + Color + " " + Count;
    }

    /// <summary>
    /// Each enum is first set to None, so an empty string, or a name that fails to parse (which is
    /// logged), leaves None; Enum.Parse matches case exactly.
    /// </summary>
    public static ItemCount DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new ItemCount();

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

        result.Color = ColorKind.None;
        try
        {
            var str = source.GetString("Color").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.Color = (ColorKind)Enum.Parse(typeof(ColorKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        // The count is read as a whole number and cast to int.
        result.Count = (int)source.GetLong("Count");

        return result;
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        result.Add("_t", "ItemCount");
        // The enum's name, not its number, is written, so DeserializeJson can parse it back with
        // Enum.Parse.
        result.Add("ItemKind", this.ItemKind.ToString().EncodeNonAsciiCharacters());
        result.Add("Color", this.Color.ToString().EncodeNonAsciiCharacters());
        result.Add("Count", this.Count);

        return result;
    }
}
