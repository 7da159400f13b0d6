/*
 * Creates a marker object named "+value" at the position and destroys it one second later.
 */
using UnityEngine;

public static class GuiBase
{
    public static void SpawnColoredText(Vector3 position, int value, int colour, int size)
    {
        GameObject go = new GameObject("+" + value);
        go.transform.position = position;
        Object.Destroy(go, 1f);
    }
}
