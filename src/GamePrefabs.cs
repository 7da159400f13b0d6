/*
 * Resolves which prefab or editor texture to use for a game item, chosen by its kind and color.
 * Awake publishes the component through the static instance and copies the serialized Prefabs list
 * into a dictionary keyed by kind. Each built-in kind indexes its own per-color array, while any
 * other kind goes through that dictionary, or through the list itself when Awake has not run yet.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemConfig
{
    public ItemKind ItemKind;
    public GameObject Prefab;
}

public class GamePrefabs : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; the last component to wake wins.
    /// </summary>
    public static GamePrefabs instance;

    public GameObject[] playingObjectPrefabs;
    /// <summary>
    /// Editor textures indexed by color value, read only for NormalX2.
    /// </summary>
    public Texture2D[] x2;

    public GameObject[] harvest;
    public GameObject[] petBox;

    public GameObject[] balloon;
    public GameObject[] diamond;
    public GameObject[] obstacle;
    public GameObject[] staticObstacle;
    public Shader ObjectsShader;

    public List<ItemConfig> Prefabs;
    /// <summary>
    /// Built from Prefabs in Awake; null until then, which GetPrefab checks.
    /// </summary>
    private Dictionary<ItemKind, GameObject> prefabs;

    public TutorialScreen tutorialScreen;
    public GameObject passable;
    public GameObject available;
    public GameObject notPassable;
    public GameObject starParticles;
    public GameObject cage;
    public GameObject emptyCage;
    public Corners corners;
    public Rocket rocket;

    public GameObject normalContent;

    void Awake()
    {
        instance = this;
        prefabs = new Dictionary<ItemKind, GameObject>();

        foreach (var itemConfig in Prefabs)
        {
            // Add throws on a repeated ItemKind, so each kind may appear once in Prefabs.
            prefabs.Add(itemConfig.ItemKind, itemConfig.Prefab);
        }
    }

    public GameObject GetPrefab(CellKind cellKind, bool assert = true)
    {
        // Every path returns null; only kinds other than Normal are logged.
        switch (cellKind)
        {
            case CellKind.Normal:
                {
                    return null;
                }

            default:
                {
                    Debug.Log("No cellKind " + cellKind);
                    return null;
                }
        }
    }

    public GameObject GetPrefab(ItemKind itemKind, ColorKind color = default(ColorKind), bool assert = true)
    {
        switch (itemKind)
        {
            case ItemKind.None:
                {
                    return null;
                }
            case ItemKind.Normal:
                // The color's integer value is the array index: a color whose value is 2 selects
                // the third prefab.
                return playingObjectPrefabs.GetArrayElement((int)color, assert);
            case ItemKind.Harvest:
                return harvest.GetArrayElement((int)color, assert);
            case ItemKind.PetBox:
                return petBox.GetArrayElement((int)color, assert);
            case ItemKind.Balloon:
                return balloon.GetArrayElement((int)color, assert);
            case ItemKind.Diamond:
                return diamond.GetArrayElement((int)color, assert);
            case ItemKind.Obstacle:
                return obstacle.GetArrayElement((int)color, assert);
            case ItemKind.StaticObstacle:
                return staticObstacle.GetArrayElement((int)color, assert);
            default:
                {
                    // Before Awake the dictionary is missing, so the list is scanned and its first
                    // matching entry wins.
                    if (prefabs == null)
                    {
                        foreach (var itemConfig in Prefabs)
                        {
                            if (itemConfig.ItemKind == itemKind)
                            {
                                return itemConfig.Prefab;
                            }
                        }
                        return null;
                    }

                    GameObject obj;
                    // A kind absent from Prefabs yields null instead of throwing.
                    if (prefabs.TryGetValue(itemKind, out obj))
                    {
                        return obj;
                    }
                    else
                    {
                        return null;
                    }
                }
        }
    }

    public Texture2D GetEditorTexture(ItemKind kind, ColorKind color, bool assert)
    {
        switch (kind)
        {
            case ItemKind.NormalX2:
                return x2.GetArrayElement((int)color, assert);
            default:
                return null;
        }
    }
}
