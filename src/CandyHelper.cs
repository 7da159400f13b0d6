/*
 * Static helpers for item kinds: which kinds carry a color, each kind's cell footprint, and
 * whether an ItemCount entry matches a starting kind and color.
 */
using UnityEngine;

class CandyHelper
{
    public static bool HasColor(ItemKind itemKind)
    {
        return itemKind == ItemKind.Normal || itemKind == ItemKind.Bomb || itemKind == ItemKind.Harvest;
    }

    /// <summary>
    /// Every kind gets a 1x1 footprint, so IsMultiCellCandy returns false for all kinds.
    /// </summary>
    public static void GetCandyDimensions(ItemKind itemKind, out int width, out int height)
    {
        width = 1;
        height = 1;
    }

    public static bool IsMultiCellCandy(ItemKind itemKind)
    {
        int width, height;
        GetCandyDimensions(itemKind, out width, out height);
        return width > 1 || height > 1;
    }
    
    /// <summary>
    /// Kinds match when equal, or when the entry is Normal and the start is NormalX2; an entry
    /// color of None accepts any start color.
    /// </summary>
    public static bool Fit(ItemCount item, ItemKind startItem, ColorKind startColor)
    {
        return 
            (startItem == item.ItemKind || (item.ItemKind == ItemKind.Normal && startItem == ItemKind.NormalX2))
            && (item.Color == ColorKind.None || startColor == item.Color);
    }
}
