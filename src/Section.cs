/*
 * Exposes the level being edited through properties. Nothing is stored here: every read and write
 * goes straight to EditorGui.level. The column count and the rows list can only be read.
 */
using System.Collections.Generic;
using UnityEngine;

public class Section
{
    public int offsetX
    {
        get { return EditorGui.level.offsetX; }
        set { EditorGui.level.offsetX = value; }
    }

    public int offsetY
    {
        get { return EditorGui.level.offsetY; }
        set { EditorGui.level.offsetY = value; }
    }

    public int numberOfColumns
    {
        get { return EditorGui.level.numberOfColumns; }
    }

    public int numberOfRows
    {
        get { return EditorGui.level.numberOfRows; }
        set { EditorGui.level.numberOfRows = value; }
    }

    public List<Row> rows
    {
        get { return EditorGui.level.rows; }
    }
}
