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
    public int numberOfColumns;
    public int numberOfRows;
    public int numberOfColours;
    public int MaxColumnCount;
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

    public LevelConfig()
    {
        this.numberOfColours = 6;
        this.MaxColumnCount = 17;
        this.generateNormalCandies = true;
    }

    public static LevelConfig Deserialize(string s, LevelConfig result)
    {
        return DeserializeJson(JsonObject.Parse(s), result);
    }

    public static LevelConfig DeserializeJson(JsonObject source, LevelConfig result)
    {
        if (source == null)
        {
            return null;
        }
        result.numberOfColumns = (int)source.GetLong("numberOfColumns");

        result.numberOfRows = (int)source.GetLong("numberOfRows");

        result.numberOfColours = (int)source.GetLong("numberOfColours");

        result.MaxColumnCount = (int)source.GetLong("MaxColumnCount");

        var formatException = source.GetNumber("ChocolateSpawnDelay");
        if (!float.IsNaN((float)formatException))
            result.ChocolateSpawnDelay = (float)formatException;

        var s15 = source.GetArray("rows");
        if (s15 != null)
        {
            result.rows = new List<Row>();
            foreach (var s1 in s15)
            {
                var e15 = Row.DeserializeJson(s1.Obj);
                result.rows.Add(e15);
            }
        }

        result.generateNormalCandies = (bool)source.GetBoolean("generateNormalCandies");

        result.offsetX = (int)source.GetLong("offsetX");

        result.offsetY = (int)source.GetLong("offsetY");

        var formatException1 = source.GetNumber("secondStarKoef");
        if (!float.IsNaN((float)formatException1))
            result.secondStarKoef = (float)formatException1;

        var formatException2 = source.GetNumber("thirdStarKoef");
        if (!float.IsNaN((float)formatException2))
            result.thirdStarKoef = (float)formatException2;

        var s55 = source.GetArray("TargetCandies");
        if (s55 != null)
        {
            result.TargetCandies = new List<ItemCount>();
            foreach (var s1 in s55)
            {
                var e55 = ItemCount.DeserializeJson(s1.Obj);
                result.TargetCandies.Add(e55);
            }
        }

        var s97 = source.GetArray("ItemGenerator");
        if (s97 != null)
        {
            result.ItemGenerator = new List<ItemGeneratorConfig>();
            foreach (var s1 in s97)
            {
                var e97 = ItemGeneratorConfig.DeserializeJson(s1.Obj);
                result.ItemGenerator.Add(e97);
            }
        }

        var s139 = source.GetArray("tutorial");
        if (s139 != null)
        {
            result.tutorial = new List<TutorialStep>();
            foreach (var s1 in s139)
            {
                var e139 = TutorialStep.DeserializeJson(s1.Obj);
                result.tutorial.Add(e139);
            }
        }

        result.tutorialRandomSeed = (int)source.GetLong("tutorialRandomSeed");

        result.Campaign = Campaign.None;
        try
        {
            var s263 = source.GetString("Campaign").DecodeEncodedNonAsciiCharacters();
            if (s263 != string.Empty)
            {
                result.Campaign = (Campaign)Enum.Parse(typeof(Campaign), s263);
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

        result.WinCondition = WinCondition.None;
        try
        {
            var s310 = source.GetString("WinCondition").DecodeEncodedNonAsciiCharacters();
            if (s310 != string.Empty)
            {
                result.WinCondition = (WinCondition)Enum.Parse(typeof(WinCondition), s310);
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
        var s15 = new JsonObject();
        s15.Add("_t", "LevelConfig");
        s15.Add("numberOfColumns", this.numberOfColumns);
        s15.Add("numberOfRows", this.numberOfRows);
        s15.Add("numberOfColours", this.numberOfColours);
        s15.Add("MaxColumnCount", this.MaxColumnCount);
        s15.Add("ChocolateSpawnDelay", this.ChocolateSpawnDelay);
        if (this.rows != null)
        {
            var sc15 = new JSONArray();
            foreach (var s0 in this.rows)
            {
                ((JSONArray)sc15).Add(s0.SerializeJson());
            }
            s15.Add("rows", sc15);
        }
        s15.Add("generateNormalCandies", this.generateNormalCandies);
        s15.Add("offsetX", this.offsetX);
        s15.Add("offsetY", this.offsetY);
        s15.Add("secondStarKoef", this.secondStarKoef);
        s15.Add("thirdStarKoef", this.thirdStarKoef);
        if (this.TargetCandies != null)
        {
            var sg15 = new JSONArray();
            foreach (var sk in this.TargetCandies)
            {
                ((JSONArray)sg15).Add(sk.SerializeJson());
            }
            s15.Add("TargetCandies", sg15);
        }
        if (this.ItemGenerator != null)
        {
            var s1l = new JSONArray();
            foreach (var s0 in this.ItemGenerator)
            {
                ((JSONArray)s1l).Add(s0.SerializeJson());
            }
            s15.Add("ItemGenerator", s1l);
        }
        if (this.tutorial != null)
        {
            var st15 = new JSONArray();
            foreach (var su in this.tutorial)
            {
                ((JSONArray)st15).Add(su.SerializeJson());
            }
            s15.Add("tutorial", st15);
        }
        s15.Add("tutorialRandomSeed", this.tutorialRandomSeed);
        s15.Add("Campaign", this.Campaign.ToString().EncodeNonAsciiCharacters());
        s15.Add("Index", this.Index);
        s15.Add("TargetScore", this.TargetScore);
        s15.Add("author", this.author);
        s15.Add("authorEmail", this.authorEmail);
        s15.Add("id", this.id);
        s15.Add("description", this.description);
        s15.Add("WinCondition", this.WinCondition.ToString().EncodeNonAsciiCharacters());
        s15.Add("MoveLimit", this.MoveLimit);
        s15.Add("TimeLimit", this.TimeLimit);

        return s15;
    }

    /// <summary>
    /// Its name is [codename][index][description]
    /// </summary>
    public string Name { get { return string.Format("{0}{1:00}{2}", The.config.codename, Index, description.Length > 0 ? " (" + description + ")" : string.Empty); } }

    public int MaxSize { get { return numberOfColumns > numberOfRows ? numberOfColumns : numberOfRows; } }

    /// <summary>
    /// If level has chocolate timer
    /// </summary>
    public bool IsChocolateTimer { get { return ChocolateSpawnDelay > 0; } }

    public CellConfig GetCell(int column, int row)
    {
        return rows[row + offsetY].cells[column + offsetX];
    }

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

    public void NormalizeName()
    {
        name = Name;
    }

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

    public int GetScene()
    {
        return 2;
    }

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

[System.Serializable]
public class Row
{
    public List<CellConfig> cells;

    public Row()
    {
    }

    public Row(int rowNumber, int maxColumnCount)
    {
        int numberOfColumns = maxColumnCount;
        cells = new List<CellConfig>();
        for (int i = 0; i < numberOfColumns; ++i)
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

        var s15 = source.GetArray("cells");
        if (s15 != null)
        {
            result.cells = new List<CellConfig>();
            foreach (var s1 in s15)
            {
                var e15 = CellConfig.DeserializeJson(s1.Obj);
                result.cells.Add(e15);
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
        var s15 = new JsonObject();
        s15.Add("_t", "Row");
        if (this.cells != null)
        {
            var s2 = new JSONArray();
            foreach (var s1 in this.cells)
            {
                ((JSONArray)s2).Add(s1.SerializeJson());
            }
            s15.Add("cells", s2);
        }

        return s15;
    }
}

/// <summary>
/// Config for each cell of board
/// </summary>
[System.Serializable]
public class CellConfig
{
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

    public static CellConfig DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        var result = new CellConfig();

        result.isAvalable = (bool)source.GetBoolean("isAvalable");

        result.isPassable = (bool)source.GetBoolean("isPassable");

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

        result.cage = (bool)source.GetBoolean("cage");

        return result;
    }

    public string Serialize()
    {
        return SerializeJson().ToString();
    }

    public JsonObject SerializeJson()
    {
        var s15 = new JsonObject();
        s15.Add("_t", "CellConfig");
        s15.Add("isAvalable", this.isAvalable);
        s15.Add("isPassable", this.isPassable);
        s15.Add("startItem", this.startItem.ToString().EncodeNonAsciiCharacters());
        s15.Add("startColor", this.startColor.ToString().EncodeNonAsciiCharacters());
        s15.Add("cellKind", this.cellKind.ToString().EncodeNonAsciiCharacters());
        s15.Add("cage", this.cage);

        return s15;
    }

    public bool IsCellOverCandy()
    {
        return cellKind == CellKind.Jelly3 || cellKind == CellKind.Jelly4 || cellKind == CellKind.Chocolate;
    }

    public bool IsJellyOverCandy()
    {
        return cellKind == CellKind.MovingJelly;
    }

    public bool TeleportEnabled()
    {
       return false;
    }

    public void Clear()
    {
        cage = false;

        cellKind = CellKind.Normal;

        startItem = ItemKind.None;

        startColor = ColorKind.Random;
    }

    public void SetDefault()
    {
        isAvalable = true;
        cellKind = CellKind.Normal;
        startItem = ItemKind.Normal;
        startColor = ColorKind.Random;
    }
}
