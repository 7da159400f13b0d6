/*
 * Name-keyed registry of prefabs filled from PrefabConfig lists; a repeated name replaces the
 * earlier prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PrefabConfig
{
    public string name;
    public GameObject prefab;
}

public static class PrefabLibrary
{
    private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static void Add(List<PrefabConfig> configs)
    {
        foreach (PrefabConfig config in configs)
        {
            prefabs[config.name] = config.prefab;
        }
    }
}
