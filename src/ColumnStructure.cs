/*
 * Serializable data holding a column's cells as a plain CellConfig list.
 */
using System.Collections.Generic;

[System.Serializable]
public class ColumnStructure
{
    public List<CellConfig> cells;
}
