/*
 * Places border corner pieces around a board of any shape by checking every grid vertex, including
 * the vertices on the outer edge.
 */
using System;
using UnityEngine;

public class Corners : MonoBehaviour
{
    public GameObject[] corners;

    public void FillCorners(int columns, int rows, Func<int, int, bool> isCell, Action<int, int, GameObject> add)
    {
        Func<int, int, bool> cell = (x, y) => x >= 0 && y >= 0 && x < columns && y < rows && isCell(x, y);
        for (int x = 0; x <= columns; x++)
        {
            for (int y = 0; y <= rows; y++)
            {
                // Bit 1 is cell (x-1, y-1), 2 is (x, y-1), 4 is (x-1, y) and 8 is (x, y); only (x,
                // y) present gives 8. Patterns 0 and 15 mean the vertex is fully outside or fully
                // inside the board.
                int pattern = (cell(x - 1, y - 1) ? 1 : 0) | (cell(x, y - 1) ? 2 : 0) | (cell(x - 1, y) ? 4 : 0) | (cell(x, y) ? 8 : 0);
                if (pattern != 0 && pattern != 15 && corners[pattern] != null)
                {
                    add(x, y, corners[pattern]);
                }
            }
        }
    }
}
