/*
 * Describes one level's board and goals and converts it to and from JSON. DeserializeJson fills a
 * LevelConfig that the caller supplies, field by field, and SerializeJson writes the same keys
 * plus a "_t" tag. Row and CellConfig repeat this pattern for the grid, which is stored as rows of
 * cells. The other methods read the loaded data: GetCell maps board coordinates through the
 * offsets, the target-text methods build localization keys from WinCondition and fill them with
 * item counts and limits, and Check validates the grid size.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Level config
/// </summary>
public class LevelConfig : LevelConfigBoard
{
    /// <summary>
    /// Board width, used by the target item count scan and by Check. MaxSize compares it with
    /// numberOfRows.
    /// </summary>
    public int numberOfColumns;
    public int numberOfRows;
    public int numberOfColours;
    public int MaxColumnCount;
    /// <summary>
    /// Any value above zero turns on IsChocolateTimer.
    /// </summary>
    public float ChocolateSpawnDelay;
    public bool generateNormalCandies;

    /// <summary>
    /// Cells per row for each column
    /// </summary>
    public List<Row> rows;

    /// <summary>
    /// Grid offset X
    /// </summary>
    public int offsetX;

    /// <summary>
    /// Grid offset Y
    /// </summary>
    public int offsetY;

    /// <summary>
    /// These defaults only hold for configs built in code. DeserializeJson assigns numberOfColours,
    /// MaxColumnCount and generateNormalCandies from the JSON unconditionally, so loading replaces
    /// them.
    /// </summary>
    public LevelConfig()
    {
        this.numberOfColours = 6;
        this.MaxColumnCount = 17;
        this.generateNormalCandies = true;
    }

    /// <summary>
    /// The caller supplies the instance to fill. It must be non-null whenever the text parses to an
    /// object, because its fields are assigned directly.
    /// </summary>
    public static LevelConfig Deserialize(string s, LevelConfig result)
    {
        return DeserializeJson(JsonObject.Parse(s), result);
    }

    /// <summary>
    /// Returns the same object that was passed in. For a null source it returns null and leaves
    /// result untouched.
    /// </summary>
    public static LevelConfig DeserializeJson(JsonObject source, LevelConfig result)
    {
        if (source == null)
        {
            return null;
        }
        // Grid sizes are narrowed from long to int with plain casts.
        result.numberOfColumns = (int)source.GetLong("numberOfColumns");

        result.numberOfRows = (int)source.GetLong("numberOfRows");

        result.numberOfColours = (int)source.GetLong("numberOfColours");

        result.MaxColumnCount = (int)source.GetLong("MaxColumnCount");

        // A NaN number leaves ChocolateSpawnDelay at whatever value result already held; the star
        // coefficients below behave the same way.
        var chocolateSpawnDelay = source.GetNumber("ChocolateSpawnDelay");
        if (!float.IsNaN((float)chocolateSpawnDelay))
            result.ChocolateSpawnDelay = (float)chocolateSpawnDelay;

        var rows = source.GetArray("rows");
        if (rows != null)
        {
            // A missing "rows" array keeps result's existing list. A present one replaces it with
            // a fresh list, so rows are never appended to an old list.
            result.rows = new List<Row>();
            foreach (var value in rows)
            {
                var row = Row.DeserializeJson(value.Obj);
                result.rows.Add(row);
            }
        }

        result.generateNormalCandies = source.GetBoolean("generateNormalCandies");

        result.offsetX = (int)source.GetLong("offsetX");

        result.offsetY = (int)source.GetLong("offsetY");

        var secondStarKoef = source.GetNumber("secondStarKoef");
        if (!float.IsNaN((float)secondStarKoef))
            result.secondStarKoef = (float)secondStarKoef;

        var thirdStarKoef = source.GetNumber("thirdStarKoef");
        if (!float.IsNaN((float)thirdStarKoef))
            result.thirdStarKoef = (float)thirdStarKoef;

        // As with rows, each list below is replaced only when its array is present, and otherwise
        // keeps the value already on result.
        var targetCandies = source.GetArray("TargetCandies");
        if (targetCandies != null)
        {
            result.TargetCandies = new List<ItemCount>();
            foreach (var value in targetCandies)
            {
                var targetCandy = ItemCount.DeserializeJson(value.Obj);
                result.TargetCandies.Add(targetCandy);
            }
        }

        var itemGenerator = source.GetArray("ItemGenerator");
        if (itemGenerator != null)
        {
            result.ItemGenerator = new List<ItemGeneratorConfig>();
            foreach (var value in itemGenerator)
            {
                var generator = ItemGeneratorConfig.DeserializeJson(value.Obj);
                result.ItemGenerator.Add(generator);
            }
        }

        var tutorial = source.GetArray("tutorial");
        if (tutorial != null)
        {
            result.tutorial = new List<TutorialStep>();
            foreach (var value in tutorial)
            {
                var step = TutorialStep.DeserializeJson(value.Obj);
                result.tutorial.Add(step);
            }
        }

        result.tutorialRandomSeed = (int)source.GetLong("tutorialRandomSeed");

        // Campaign is reset to None first. An empty string or a failed parse therefore leaves
        // None, and a failure is only logged while loading continues.
        result.Campaign = Campaign.None;
        try
        {
            // Decoding here mirrors the EncodeNonAsciiCharacters call in SerializeJson.
            var str = source.GetString("Campaign").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.Campaign = (Campaign)Enum.Parse(typeof(Campaign), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        result.Index = (int)source.GetLong("Index");

        result.TargetScore = (int)source.GetLong("TargetScore");

        result.author = source.GetString("author");

        result.authorEmail = source.GetString("authorEmail");

        result.id = source.GetString("id");

        result.description = source.GetString("description");

        // Same pattern as Campaign, with WinCondition.None as the fallback.
        result.WinCondition = WinCondition.None;
        try
        {
            var str = source.GetString("WinCondition").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.WinCondition = (WinCondition)Enum.Parse(typeof(WinCondition), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        result.MoveLimit = (int)source.GetLong("MoveLimit");

        result.TimeLimit = (int)source.GetLong("TimeLimit");

        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        // The keys match those DeserializeJson reads, apart from "_t", which it ignores.
        result.Add("_t", "LevelConfig");
        result.Add("numberOfColumns", this.numberOfColumns);
        result.Add("numberOfRows", this.numberOfRows);
        result.Add("numberOfColours", this.numberOfColours);
        result.Add("MaxColumnCount", this.MaxColumnCount);
        result.Add("ChocolateSpawnDelay", this.ChocolateSpawnDelay);
        // A null list is omitted rather than written as an empty array. This applies to each list
        // below as well.
        if (this.rows != null)
        {
            var rows = new JSONArray();
            foreach (var row in this.rows)
            {
                rows.Add(row.SerializeJson());
            }
            result.Add("rows", rows);
        }
        result.Add("generateNormalCandies", this.generateNormalCandies);
        result.Add("offsetX", this.offsetX);
        result.Add("offsetY", this.offsetY);
        result.Add("secondStarKoef", this.secondStarKoef);
        result.Add("thirdStarKoef", this.thirdStarKoef);
        if (this.TargetCandies != null)
        {
            var targetCandies = new JSONArray();
            foreach (var targetCandy in this.TargetCandies)
            {
                targetCandies.Add(targetCandy.SerializeJson());
            }
            result.Add("TargetCandies", targetCandies);
        }
        if (this.ItemGenerator != null)
        {
            var itemGenerator = new JSONArray();
            foreach (var generator in this.ItemGenerator)
            {
                itemGenerator.Add(generator.SerializeJson());
            }
            result.Add("ItemGenerator", itemGenerator);
        }
        if (this.tutorial != null)
        {
            var tutorial = new JSONArray();
            foreach (var step in this.tutorial)
            {
                tutorial.Add(step.SerializeJson());
            }
            result.Add("tutorial", tutorial);
        }
        result.Add("tutorialRandomSeed", this.tutorialRandomSeed);
        // Enums are stored by member name, not by number. A renamed member therefore fails to
        // parse on load, is logged, and falls back to None.
        result.Add("Campaign", this.Campaign.ToString().EncodeNonAsciiCharacters());
        result.Add("Index", this.Index);
        result.Add("TargetScore", this.TargetScore);
        result.Add("author", this.author);
        result.Add("authorEmail", this.authorEmail);
        result.Add("id", this.id);
        result.Add("description", this.description);
        result.Add("WinCondition", this.WinCondition.ToString().EncodeNonAsciiCharacters());
        result.Add("MoveLimit", this.MoveLimit);
        result.Add("TimeLimit", this.TimeLimit);

        return result;
    }

    /// <summary>
    /// Its name is [codename][index][description]
    /// </summary>
    public string Name { get { return string.Format("{0}{1:00}{2}", The.config.codename, Index, description.Length > 0 ? " (" + description + ")" : string.Empty); } }

    /// <summary>
    /// The larger grid dimension; a board with 9 columns and 7 rows gives 9.
    /// </summary>
    public int MaxSize { get { return numberOfColumns > numberOfRows ? numberOfColumns : numberOfRows; } }

    /// <summary>
    /// If level has chocolate timer
    /// </summary>
    public bool IsChocolateTimer { get { return ChocolateSpawnDelay > 0; } }

    /// <summary>
    /// Adds offsetX and offsetY before indexing, so board cell (0,0) with offsetX 1 and offsetY 2
    /// reads rows[2].cells[1]. Rows are indexed first, then cells; coordinates outside the lists
    /// throw.
    /// </summary>
    public CellConfig GetCell(int column, int row)
    {
        return rows[row + offsetY].cells[column + offsetX];
    }

    /// <summary>
    /// Builds the key "WinCondition" + the condition + "TimeLimit" and/or "MoveLimit" (in that
    /// order) for each limit above zero. For example, Scores with TimeLimit 60 and no move limit
    /// gives "WinConditionScoresTimeLimit". The localized template receives {0} the target item
    /// list, {1} TargetScore, {2} the time text and {3} the moves text.
    /// </summary>
    public string GetFullTargetText()
    {
        string targetItemsDescription = string.Empty;
        string winConditionOrListOfConditionsString = string.Empty;
        if (TimeLimit > 0)
        {
            winConditionOrListOfConditionsString += "TimeLimit";
        }
        if (MoveLimit > 0)
        {
            winConditionOrListOfConditionsString += "MoveLimit";
        }

        var str = "WinCondition" + WinCondition + winConditionOrListOfConditionsString;

        switch (WinCondition)
        {
            case WinCondition.None:
                break;
            case WinCondition.Scores:
                break;
            case WinCondition.DestroyTargetItems:
            case WinCondition.CollectTargetItems:
            case WinCondition.ShowTargetItems:
                // Each target sits on its own line after a newline, and one more newline ends the
                // list. The final Trim drops these newlines when the list lands at either end of
                // the template.
                foreach (var item in TargetCandies)
                {
                    targetItemsDescription += "\n" + GetItemCountDescription(item);
                }
                targetItemsDescription += "\n";
                break;
            case WinCondition.DestroyAllJelly:
                break;
            case WinCondition.DestroyAllChocolate:
                break;
        }
        string timeLimit = string.Empty;
        if (TimeLimit > 0)
        {
            // The time and moves texts stay empty when their limit is zero or below.
            timeLimit = LanguageUtils.ToFullStringTime(TimeLimit);
        }
        string moveLimit = string.Empty;
        if (MoveLimit > 0)
        {
            moveLimit = LanguageUtils.GetUnits(MoveLimit, "Moves", "{0} {1}");
        }

        var targetText = string.Format(Localization.Get(str), targetItemsDescription, TargetScore, timeLimit, moveLimit);

        return targetText.Trim();
    }

    /// <summary>
    /// Uses the "Short" key suffix and fills only {0}, the target item list, and {1}, TargetScore;
    /// the limits are not included.
    /// </summary>
    public string GetShortTargetText()
    {
        string targetText = string.Empty;

        string str = "WinCondition" + WinCondition + "Short";

        string targetItemsDescription = string.Empty;

        switch (WinCondition)
        {
            case WinCondition.None:
                break;
            case WinCondition.Scores:
                break;
            case WinCondition.DestroyTargetItems:
            case WinCondition.CollectTargetItems:
            case WinCondition.ShowTargetItems:
                foreach (var item in TargetCandies)
                {
                    targetItemsDescription += "\n" + GetItemCountDescription(item);
                }
                targetItemsDescription += "\n";
                break;
            case WinCondition.DestroyAllJelly:
                break;
            case WinCondition.DestroyAllChocolate:
                break;
        }
        targetText = string.Format(Localization.Get(str), targetItemsDescription, TargetScore);

        return targetText.Trim();
    }

    /// <summary>
    /// A negative Count means the target covers every matching start item. The whole board is
    /// scanned through GetCell, so the offsets apply, and each cell whose start item and colour
    /// CandyHelper.Fit accepts is counted. With Count -1 and four matching cells, the text starts
    /// with "4".
    /// </summary>
    public string GetItemCountDescription(ItemCount item)
    {
        int count = item.Count;
        if (count < 0)
        {
            count = 0;
            for (int x = 0; x < numberOfColumns; x++)
            {
                for (int y = 0; y < numberOfRows; y++)
                {
                    CellConfig c = GetCell(x, y);
                    if (CandyHelper.Fit(item, c.startItem, c.startColor))
                    {
                        count++;
                    }
                }
            }
        }

        // Each branch starts with the count and a bracketed sprite name from GameLogic.GetSprite.
        // None appends the plain localized kind name. Normal passes count to GetUnits with a key
        // that also contains the colour, and every other kind uses the kind alone.
        switch (item.ItemKind)
        {
            case ItemKind.None:
                string itemKindSpriteString = "[" + GameLogic.GetSprite(item.ItemKind, item.Color) + "]";
                return count + " " + itemKindSpriteString + " " + Localization.Get("ItemKind" + item.ItemKind);
            case ItemKind.Normal:
                string itemColorSpriteString = "[" + GameLogic.GetSprite(item.ItemKind, item.Color) + "]";
                return count + " " + itemColorSpriteString + " " + LanguageUtils.GetUnits(count, "ItemKind" + item.ItemKind + item.Color);
            default:
                string itemKindS = "[" + GameLogic.GetSprite(item.ItemKind, item.Color) + "]";
                return count + " " + itemKindS + " " + LanguageUtils.GetUnits(count, "ItemKind" + item.ItemKind);
        }
        
    }

    /// <summary>
    /// Builds the target list like the other text methods but uses the "Failed" key suffix. It then
    /// puts a localized reason line above the text for TimeOut, MovesOut and ManualLost; any other
    /// condition adds nothing.
    /// </summary>
    public string GetLostTargetText(LostCondition lostCondition)
    {
        string resultText = string.Empty;
        string str = "WinCondition" + WinCondition + "Failed";
        string targetItemsDescription = string.Empty;
        switch (WinCondition)
        {
            case WinCondition.None:
                break;
            case WinCondition.Scores:
                break;
            case WinCondition.DestroyTargetItems:
            case WinCondition.CollectTargetItems:
            case WinCondition.ShowTargetItems:
                foreach (var item in TargetCandies)
                {
                    targetItemsDescription += "\n" + GetItemCountDescription(item);
                }
                targetItemsDescription += "\n";
                break;
            case WinCondition.DestroyAllJelly:
                break;
            case WinCondition.DestroyAllChocolate:
                break;
        }
        resultText = string.Format(Localization.Get(str), targetItemsDescription, TargetScore);

        switch (lostCondition)
        {
            case LostCondition.TimeOut:
                resultText = Localization.Get("TimeOut") + "\n" + resultText;
                break;
            case LostCondition.MovesOut:
                resultText = Localization.Get("MovesOut") + "\n" + resultText;
                break;
            case LostCondition.ManualLost:
                resultText = Localization.Get("ManualLost") + "\n" + resultText;
                break;
            default:
                break;
        }

        return resultText.Trim();
    }

    /// <summary>
    /// Copies the computed Name into the name field, which Check uses in its messages.
    /// </summary>
    public void NormalizeName()
    {
        name = Name;
    }

    /// <summary>
    /// Returns null when the grid passes; otherwise it returns the first failing message, prefixed
    /// with name. Only the first row's cell count is compared with numberOfColumns, and the row
    /// count with numberOfRows, so extra rows or cells pass.
    /// </summary>
    public string Check()
    {
        if (rows == null)
        {
            return name + ": RowStructures = null";
        }
        if (rows.Count < 1)
        {
            return name + ": RowStructures empty";
        }
        if (rows[0].cells.Count < numberOfColumns)
        {
            return name + ": columnStructures.Count < numberOfColumns";
        }
        if (rows.Count < numberOfRows)
        {
            return name + ": columnStructures[0].cells.Count < numberOfRows";
        }
        return null;
    }

    /// <summary>
    /// Returns 2 for every level.
    /// </summary>
    public int GetScene()
    {
        return 2;
    }

    /// <summary>
    /// Joins each cell's serialized JSON, row by row, through Utils.AppendLine. The result is that
    /// text itself, so levels with identical cell settings give equal strings. rows must be
    /// non-null.
    /// </summary>
    public string GetStructureHash()
    {
        StringBuilder sb = new StringBuilder();

        foreach (var row in rows)
        {
            foreach (var cell in row.cells)
            {
                Utils.AppendLine(sb, cell.Serialize());
            }
        }

        return sb.ToString();
    }
}

/// <summary>
/// The attribute marks Row for serialization, as is also done for CellConfig.
/// </summary>
[System.Serializable]
public class Row
{
    public List<CellConfig> cells;

    public Row()
    {
    }

    /// <summary>
    /// Fills the row with maxColumnCount default cells.
    /// </summary>
    public Row(int rowNumber, int maxColumnCount)
    {
        cells = new List<CellConfig>();
        for (int i = 0; i < maxColumnCount; ++i)
        {
            cells.Add(new CellConfig());
        }
    }

    public static Row Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static Row DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new Row();

        // Without a "cells" array the row keeps cells null. This matches SerializeJson, which
        // omits "cells" when it is null.
        var cells = source.GetArray("cells");
        if (cells != null)
        {
            result.cells = new List<CellConfig>();
            foreach (var value in cells)
            {
                var cell = CellConfig.DeserializeJson(value.Obj);
                result.cells.Add(cell);
            }
        }

        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        result.Add("_t", "Row");
        if (this.cells != null)
        {
            var cells = new JSONArray();
            foreach (var cell in this.cells)
            {
                cells.Add(cell.SerializeJson());
            }
            result.Add("cells", cells);
        }

        return result;
    }
}

/// <summary>
/// Config for each cell of board
/// </summary>
[System.Serializable]
public class CellConfig
{
    /// <summary>
    /// Starts true for cells built in code. DeserializeJson overwrites it from the JSON.
    /// </summary>
    public bool isAvalable = true;

    public bool isPassable;

    /// <summary>
    /// The candy which will be on this cell on start of the level
    /// </summary>
    public ItemKind startItem;

    /// <summary>
    /// First candy color
    /// </summary>
    public ColorKind startColor;

    public CellKind cellKind;

    public bool cage = false;

    public const int ColorOffset = 1;

    public CellConfig()
    {
    }

    public static CellConfig Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Each enum is preset to its fallback (startItem None, startColor Random, cellKind Normal)
    /// before parsing. An empty or unparsable name therefore keeps that value and only logs the
    /// error.
    /// </summary>
    public static CellConfig DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new CellConfig();

        result.isAvalable = source.GetBoolean("isAvalable");

        result.isPassable = source.GetBoolean("isPassable");

        result.startItem = ItemKind.None;
        try
        {
            var str = source.GetString("startItem").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.startItem = (ItemKind)Enum.Parse(typeof(ItemKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        result.startColor = ColorKind.Random;
        try
        {
            var str = source.GetString("startColor").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.startColor = (ColorKind)Enum.Parse(typeof(ColorKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        result.cellKind = CellKind.Normal;
        try
        {
            var str = source.GetString("cellKind").DecodeEncodedNonAsciiCharacters();
            if (str != string.Empty)
            {
                result.cellKind = (CellKind)Enum.Parse(typeof(CellKind), str);
            }
        }
        catch (Exception exc)
        {
            Debug.LogError("Enum parse error " + exc);
        }

        result.cage = source.GetBoolean("cage");

        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var result = new JsonObject();
        result.Add("_t", "CellConfig");
        result.Add("isAvalable", this.isAvalable);
        result.Add("isPassable", this.isPassable);
        // Enums are stored by name, as in LevelConfig, and decoded the same way on load.
        result.Add("startItem", this.startItem.ToString().EncodeNonAsciiCharacters());
        result.Add("startColor", this.startColor.ToString().EncodeNonAsciiCharacters());
        result.Add("cellKind", this.cellKind.ToString().EncodeNonAsciiCharacters());
        result.Add("cage", this.cage);

        return result;
    }

    /// <summary>
    /// True only for Jelly3, Jelly4 and Chocolate.
    /// </summary>
    public bool IsCellOverCandy()
    {
        return cellKind == CellKind.Jelly3 || cellKind == CellKind.Jelly4 || cellKind == CellKind.Chocolate;
    }

    /// <summary>
    /// True only for MovingJelly.
    /// </summary>
    public bool IsJellyOverCandy()
    {
        return cellKind == CellKind.MovingJelly;
    }

    /// <summary>
    /// Returns false for every cell.
    /// </summary>
    public bool TeleportEnabled()
    {
       return false;
    }

    /// <summary>
    /// Resets the cell's content but keeps isAvalable and isPassable. startItem becomes None,
    /// unlike in SetDefault.
    /// </summary>
    public void Clear()
    {
        cage = false;

        cellKind = CellKind.Normal;

        startItem = ItemKind.None;

        startColor = ColorKind.Random;
    }

    /// <summary>
    /// Makes the cell available with a Normal start item and a random colour. cage and isPassable
    /// are left as they were.
    /// </summary>
    public void SetDefault()
    {
        isAvalable = true;
        cellKind = CellKind.Normal;
        startItem = ItemKind.Normal;
        startColor = ColorKind.Random;
    }
}
