/*
 * Serializable level settings: targets, item generators, tutorial steps, limits and star factors.
 * A move or time limit of zero or less switches that limit off.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelConfigBoard : MonoBehaviour
{
    /// <summary>
    /// Both factors multiply TargetScore: with a target of 1000, a score of 1500 earns the second
    /// star and 2000 the third.
    /// </summary>
    public float secondStarKoef = 1.5f;
    public float thirdStarKoef = 2f;
    public List<ItemCount> TargetCandies = new List<ItemCount>();
    public List<ItemGeneratorConfig> ItemGenerator = new List<ItemGeneratorConfig>();
    public List<TutorialStep> tutorial = new List<TutorialStep>();
    public int tutorialRandomSeed;
    public Campaign Campaign;
    public int Index;
    public int TargetScore;
    public string author = string.Empty;
    public string authorEmail = string.Empty;
    public string id = string.Empty;
    public string description = string.Empty;
    public WinCondition WinCondition;
    public int MoveLimit;
    public int TimeLimit;

    public bool IsMoveLimit { get { return MoveLimit > 0; } }

    public bool IsTimeLimit { get { return TimeLimit > 0; } }
}
