/*
 * QuitGame loads the scene at build index 1 through Application.LoadLevel.
 */
using UnityEngine;

public static class ScenesLogic
{
    public static void QuitGame()
    {
        Application.LoadLevel(1);
    }
}
