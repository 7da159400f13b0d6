/*
 * Represents one board position: its level config, column and row, world position, the candy
 * object on it and the content object underneath. The constructor reads the config and places a
 * NormalContent object. FillCandy picks a prefab by item kind, spawns it through the game logic
 * and attaches the matching component, which receives this cell through ManualStart.
 * FillNeighbours looks up the cell below through the game logic, so it only finds it once that
 * cell exists. CanMove, CanFill and ActivateKiller combine the config, the content and the candy
 * to answer board queries.
 */
using System;
using UnityEngine;

public class Cell
{
    internal CellConfig cellConfig;

    internal int column, row;
    internal Vector3 localPosition;
    internal CandyObject candy;
    internal CellContent content;
    /// <summary>
    /// Vertical spacing between rows in world units; GetTargetPosition and GetRow both divide or
    /// multiply by it, so the two stay inverse to each other.
    /// </summary>
    public static float height = 0.925f;
    public int fallCounter = 0;
    /// <summary>
    /// True only for cells on the last row of the level.
    /// </summary>
    internal bool collector { get { return row == The.level.numberOfRows - 1; } }

    /// <summary>
    /// Set by FillNeighbours; it is null when a blocking cell or a missing cell comes before any
    /// available one.
    /// </summary>
    public Cell Down;
    public bool IsGenerator;

    public Cell(int column, int row)
    {
        this.column = column;
        this.row = row;

        cellConfig = The.level.GetCell(column, row);
        localPosition = GetTargetPosition(column, row);

        // Every Cell starts with a NormalContent, which ActivateKiller never kills.
        AddNormalContent();
    }

    public void AddNormalContent()
    {
        GameObject content = The.gameLogic.AddChild(GamePrefabs.instance.normalContent, localPosition);
        this.content = content.AddComponent<NormalContent>();
        this.content.ManualStart(this);
    }

    public override string ToString()
    {
        return string.Format("{0}x{1}", column, row);
    }

    /// <summary>
    /// Gives null both when no cell exists at that offset and when that cell holds no candy.
    /// </summary>
    public CandyObject GetNeighbour(int dx, int dy)
    {
        Cell cell = The.gameLogic.GetCell(column + dx, row + dy);
        if (cell != null)
        {
            return cell.candy;
        }
        return null;
    }

    #region Content fabric methods

    /// <summary>
    /// Columns are centred on x = 0: with 7 columns, column 0 gives x = -3 and column 6 gives x =
    /// 3. Each row moves down by height and adds 0.01 to z, so row 2 gives y = -1.85 and z = 0.02.
    /// </summary>
    public static Vector3 GetTargetPosition(int column, int row)
    {
        return new Vector3(column - (The.level.numberOfColumns - 1) * 0.5f, -row * height, row * 0.01f);
    }

    public static int GetColumn(Vector3 position)
    {
        // Undoes the x part of GetTargetPosition: with 7 columns, x = -3 maps back to column 0,
        // and rounding absorbs positions between two columns.
        return Mathf.RoundToInt(position.x + (The.level.numberOfColumns - 1) * 0.5f);
    }

    public static int GetRow(Vector3 position)
    {
        // Undoes the y part of GetTargetPosition: y = -1.85 gives row 2, and any y above zero
        // gives a negative row.
        return Mathf.RoundToInt((-position.y / height));
    }

    /// <summary>
    /// offset is a row index. When it is given, the item spawns at that row's position in this
    /// column; otherwise it spawns at localPosition. A null or Random colour is resolved here with
    /// GetRandomColor, so the per-kind null checks below do not fire on this path.
    /// </summary>
    public void FillCandy(int? offset, ItemKind kind, ColorKind? color, bool silent, CellConfig initialConfig = null)
    {
        Vector3? newPosition = null;
        if (color == null || color == ColorKind.Random)
        {
            color = The.gameLogic.GetRandomColor();
        }
        if (offset != null)
        {
            newPosition = GetTargetPosition(column, offset.Value);
        }
        switch(kind)
        {
            case ItemKind.Normal: AddNormalCandy(color, newPosition, initialConfig, false); break;
            case ItemKind.NormalX2: AddNormalCandy(color, newPosition, initialConfig, true); break;
            case ItemKind.Harvest: AddHarvestCandy(color, newPosition); break;
            case ItemKind.Diamond: AddDiamondCandy(color, newPosition); break;
            // Kinds without a colour use the AddCandy overload that requests the prefab with
            // ColorKind.Random and pass in a component setup callback.
            case ItemKind.Bomb: AddCandy(kind, newPosition, AddBombComponent); break;
            case ItemKind.Lock: AddCandy(kind, newPosition, AddLockComponent); break;
            case ItemKind.Spring: AddCandy(kind, newPosition, AddSpringComponent); break;
            case ItemKind.Key: AddCandy(kind, newPosition, StartKeyComponent); break;
            case ItemKind.StaticObstacle: AddCandy(kind, color, newPosition, AddStaticObstacleComponent); break;
            case ItemKind.PetBox: AddPetBox(color, newPosition); break;
            case ItemKind.Balloon: AddBalloon(color, newPosition); break;
            case ItemKind.Obstacle: AddCandy(kind, color, newPosition, AddObstacleComponent); break;
            case ItemKind.EmptyCage: AddEmptyCage(newPosition); break;
            // A None item still gets an EmptyCage when the initial config marks the cell as caged.
            case ItemKind.None: if (initialConfig != null && initialConfig.cage) { AddEmptyCage(newPosition); } break;
            default: Debug.Log("Unknown type " + cellConfig.startItem); break;
        }
    }

    void AddEmptyCage(Vector3? newPosition)
    {
        GameObject prefab = GamePrefabs.instance.emptyCage;
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        candy.AddComponent<EmptyCage>().ManualStart(this);
    }

    public void AddHarvestCandy(ColorKind? color, Vector3? newPosition)
    {
        if (color == null)
        {
            color = The.gameLogic.GetRandomHarvestColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(ItemKind.Harvest, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        candy.AddComponent<HarvestCandy>().ManualStart(this, color.Value);
    }

    public void AddDiamondCandy(ColorKind? color, Vector3? newPosition)
    {
        if (color == null)
        {
            color = The.gameLogic.GetRandomHarvestColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(ItemKind.Diamond, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        candy.AddComponent<Diamond>().ManualStart(this, color.Value);
    }

    /// <summary>
    /// The setup callback runs only when AddChild returned an object, so a missing spawn adds no
    /// component.
    /// </summary>
    public void AddCandy(ItemKind kind, Vector3? newPosition, Action<GameObject> addComponent)
    {
        GameObject prefab = GamePrefabs.instance.GetPrefab(kind, ColorKind.Random);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        if (candy != null)
        {
            addComponent(candy);
        }
    }

    public void AddCandy(ItemKind kind, ColorKind? color, Vector3? newPosition, Action<GameObject> addComponent)
    {
        // A null colour here falls back to GetRandomHarvestColor, not GetRandomColor.
        if (color == null)
        {
            color = The.gameLogic.GetRandomHarvestColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(kind, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        if (candy != null)
        {
            addComponent(candy);
        }
    }

    public void AddPetBox(ColorKind? color, Vector3? newPosition)
    {
        if (color == null)
        {
           color =  The.gameLogic.GetRandomHarvestColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(ItemKind.PetBox, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        candy.AddComponent<PetBox>().ManualStart(this, color.Value);
    }

    public void AddBalloon(ColorKind? color, Vector3? newPosition)
    {
        if (color == null)
        {
            color =  The.gameLogic.GetRandomHarvestColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(ItemKind.Balloon, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        candy.AddComponent<Balloon>().ManualStart(this, color.Value);
    }

    /// <summary>
    /// The NormalCandy component comes with the prefab and is fetched, not added. The x2 variant
    /// uses the same prefab and then calls AddX2.
    /// </summary>
    public void AddNormalCandy(ColorKind? color, Vector3? newPosition, CellConfig initialConfig, bool x2)
    {
        if (color == null)
        {
            color = The.gameLogic.GetRandomColor();
        }
        GameObject prefab = GamePrefabs.instance.GetPrefab(ItemKind.Normal, color.Value);
        GameObject candy = The.gameLogic.AddChild(prefab, newPosition.HasValue ? newPosition.Value : localPosition);
        NormalCandy normal = candy.GetComponent<NormalCandy>();
        normal.ManualStart(this, color.Value);
        if (x2)
        {
            normal.AddX2();
        }
        // The cage is instantiated and parented under the candy, so it follows the candy's
        // transform.
        if (initialConfig != null && initialConfig.cage)
        {
            normal.cage = (GameObject)UnityEngine.Object.Instantiate(GamePrefabs.instance.cage);
            normal.cage.transform.parent = candy.transform;
        }
    }
    #endregion

    /// <summary>
    /// A cell can take a new item only when it is available and its kind is not Jelly3, Jelly4 or
    /// Chocolate.
    /// </summary>
    public bool CanFill()
    {
        return cellConfig.isAvalable && cellConfig.cellKind != CellKind.Jelly3 && cellConfig.cellKind != CellKind.Jelly4 && cellConfig.cellKind != CellKind.Chocolate;
    }

    public void OnCandyKilled()
    {
        if (content != null)
        {
            content.OnCandyKilled();
        }
    }

    /// <summary>
    /// Reports whether there was any content to clear.
    /// </summary>
    public bool ClearContent()
    {
        if (content != null)
        {
            content.ClearContent();
            return true;
        }
        return false;
    }

    public void OnNeighbourKilled()
    {
        if (content != null)
        {
            content.OnNeighbourKilled();
        }
        if (candy != null)
        {
            candy.OnNeighbourKilled();
        }
    }

    /// <summary>
    /// Three checks run in order: content that refuses to move, a config that is neither available
    /// nor passable, and a candy that refuses to move. An empty cell that none of these block can
    /// move.
    /// </summary>
    public bool CanMove()
    {
        if (content != null && !content.CanMove())
        {
            return false;
        }
        if (!cellConfig.isAvalable && !cellConfig.isPassable)
        {
            return false;
        }
        if (candy != null && !candy.CanMoveInternal())
        {
            return false;
        }
        return true;
    }

    public void FillNeighbours()
    {
        Down = GetDownCellRaw();
    }

    /// <summary>
    /// Walks down the column from the next row for at most MaxSize - 1 steps. An available cell is
    /// returned, an unavailable but passable one is stepped over, and a missing or impassable cell
    /// ends the walk with null. For example, starting at row 2 with row 3 passable and row 4
    /// available, it returns row 4.
    /// </summary>
    Cell GetDownCellRaw()
    {
        for (int i = 1; i < The.level.MaxSize; i++)
        {
            Cell cell = The.gameLogic.GetCell(column, row + i);
            if (cell == null)
            {
                return null;
            }
            else if (!cell.cellConfig.isAvalable)
            {
                if (!cell.cellConfig.isPassable)
                {
                    return null;
                }
            }
            else
            {
                return cell;
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether anything in the cell was hit. A caged candy loses its cage and counts as
    /// hit. A candy the killer can affect is activated if it supports single activation and is
    /// burned directly otherwise. Any content other than NormalContent is killed as well.
    /// </summary>
    public bool ActivateKiller()
    {
        bool ret = false;
        if (candy != null)
        {
            if (candy.cage)
            {
                candy.RemoveCage();
                ret = true;
            }
            if (candy.CanBeKilledWithKiller() || candy.cage)
            {
                if (candy.CanBeActivatedOne())
                {
                    candy.ActivateOne();
                }
                else
                {
                    candy.BurnCoroutine(true, BurnKind.Direct, 1, 1);
                }
                ret = true;
            }
        }
        if (content != null && !(content is NormalContent))
        {
            content.Kill();
            ret = true;
        }
        return ret;
    }

    public bool IsVisible()
    {
        // Both visible bounds are inclusive.
        return (The.gameLogic.minVisibleRow <= row && row <= The.gameLogic.maxVisibleRow);
    }

    public int GetEstimatedScore()
    {
        // The estimate starts at the row index, so lower rows give larger values, and then adds
        // the content's own estimate.
        int ret = row;
        if (content != null)
        {
            ret += content.GetEstimatedScore();
        }
        return ret;
    }

    public int GetNeighbourEstimatedScore()
    {
        int ret = 0;
        if (content != null)
        {
            ret += content.GetNeighbourEstimatedScore();
        }
        return ret;
    }

    public bool CanGenerate()
    {
        // Requires both the generator flag on this cell and the level-wide generateNormalCandies
        // setting.
        return IsGenerator && The.level.generateNormalCandies;
    }

    #region Component setup
    void AddBombComponent(GameObject result)
    {
        result.AddComponent<Bomb>().ManualStart(this);
    }

    void AddLockComponent(GameObject result)
    {
        result.AddComponent<Lock>().ManualStart(this);
    }

    void AddSpringComponent(GameObject result)
    {
        result.AddComponent<Spring>().ManualStart(this);
    }

    /// <summary>
    /// The Key prefab already carries its component, so it is fetched and started rather than
    /// added.
    /// </summary>
    void StartKeyComponent(GameObject result)
    {
        result.GetComponent<Key>().ManualStart(this);
    }

    void AddStaticObstacleComponent(GameObject result)
    {
        result.AddComponent<StaticObstacle>().ManualStart(this);
    }

    void AddObstacleComponent(GameObject result)
    {
        result.AddComponent<Obstacle>().ManualStart(this);
    }
    #endregion
}
