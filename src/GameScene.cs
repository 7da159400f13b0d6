/*
 * Builds a playable scene in code. LoadLevel turns JSON into a LevelConfig component. Build
 * creates empty placeholder objects for every prefab slot, then the sound, HUD, booster and
 * GameLogic objects, and returns the GameLogic. Each component is added while its GameObject is
 * inactive and configured before SetActive(true), so its Awake runs only after setup. GameLogic is
 * activated last, after the HUD and buttons exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene as Unity's scene file holds it: blank placeholder prefabs under an inactive root,
/// the managers, the HUD, the booster buttons and the GameLogic object with its level
/// </summary>
public static class GameScene
{
    public static LevelConfig LoadLevel(string json)
    {
        var level = new GameObject("Level").AddComponent<LevelConfig>();
        return LevelConfig.Deserialize(json, level);
    }

    public static GameLogic Build(LevelConfig level)
    {
        var prefabs = new GameObject("Prefabs");
        // Inactive parent, so candy components on the placeholders under it never run Awake or
        // Update.
        prefabs.SetActive(false);

        var gamePrefabs = Inactive<GamePrefabs>("GamePrefabs");
        gamePrefabs.playingObjectPrefabs = Colored(prefabs, "Normal", go => go.AddComponent<NormalCandy>());
        gamePrefabs.harvest = Colored(prefabs, "Harvest", null);
        gamePrefabs.petBox = Colored(prefabs, "PetBox", null);
        gamePrefabs.balloon = Colored(prefabs, "Balloon", null);
        gamePrefabs.diamond = Colored(prefabs, "Diamond", null);
        gamePrefabs.obstacle = Colored(prefabs, "Obstacle", null);
        gamePrefabs.staticObstacle = Colored(prefabs, "StaticObstacle", null);
        // Same length as the playing-object array; index 0 stays null.
        gamePrefabs.x2 = new Texture2D[gamePrefabs.playingObjectPrefabs.Length];
        for (int i = 1; i < gamePrefabs.x2.Length; i++)
        {
            gamePrefabs.x2[i] = new Texture2D { name = "X2" + (ColorKind)i };
        }

        var key = Prefab(prefabs, "Key").AddComponent<Key>();
        key.box = Prefab(key.gameObject, "Box");
        gamePrefabs.Prefabs = new List<ItemConfig>
        {
            new ItemConfig { ItemKind = ItemKind.Bomb, Prefab = Prefab(prefabs, "Bomb") },
            new ItemConfig { ItemKind = ItemKind.Lock, Prefab = Prefab(prefabs, "Lock") },
            new ItemConfig { ItemKind = ItemKind.Spring, Prefab = Prefab(prefabs, "Spring") },
            new ItemConfig { ItemKind = ItemKind.Key, Prefab = key.gameObject },
        };

        gamePrefabs.cage = Prefab(prefabs, "Cage");
        gamePrefabs.emptyCage = Prefab(prefabs, "EmptyCage");
        gamePrefabs.normalContent = Prefab(prefabs, "NormalContent");

        gamePrefabs.rocket = Prefab(prefabs, "Rocket").AddComponent<Rocket>();
        gamePrefabs.rocket.explode = Prefab(gamePrefabs.rocket.gameObject, "Explode");
        gamePrefabs.rocket.explode.SetActive(false);

        gamePrefabs.corners = Prefab(prefabs, "Corners").AddComponent<Corners>();
        // 16 slots cover the 4-bit patterns Corners computes; 0 and 15 are never placed, so only 1
        // to 14 get objects.
        gamePrefabs.corners.corners = new GameObject[16];
        for (int i = 1; i < 15; i++)
        {
            gamePrefabs.corners.corners[i] = Prefab(prefabs, "Corner" + i);
        }
        gamePrefabs.gameObject.SetActive(true);

        Inactive<SoundFxManager>("SoundFxManager").gameObject.SetActive(true);
        Inactive<GameGuiJelly>("GameGuiJelly").gameObject.SetActive(true);

        // Each button gets its spell before activation, so Awake registers it already configured.
        foreach (SpellKind spell in Enum.GetValues(typeof(SpellKind)))
        {
            if (spell != SpellKind.None)
            {
                var button = Inactive<BoosterButton>("BoosterButton" + spell);
                button.spell = spell;
                button.gameObject.SetActive(true);
            }
        }

        var gameLogic = Inactive<GameLogic>("GameLogic");
        gameLogic.Board = Prefab(gameLogic.gameObject, "Board").transform;
        gameLogic.CandiesHolder = Prefab(gameLogic.Board.gameObject, "CandiesHolder").transform;
        gameLogic.TopBorder = Prefab(gameLogic.Board.gameObject, "TopBorder").transform;
        gameLogic.BottomBorder = Prefab(gameLogic.Board.gameObject, "BottomBorder").transform;
        gameLogic.BottomFloor = Prefab(gameLogic.Board.gameObject, "BottomFloor").transform;
        gameLogic.prefabConfig = new List<PrefabConfig>();
        // Set before activation, so the level is in place when GameLogic wakes.
        gameLogic.DevLevel = level;
        gameLogic.gameObject.SetActive(true);
        return gameLogic;
    }

    static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static GameObject Prefab(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static GameObject[] Colored(GameObject parent, string kind, Action<GameObject> addComponent)
    {
        // Length 7, one slot per ColorKind below Random. Slot 0 stays null and slots 1 to 6 are
        // filled, with names like "NormalRed".
        var result = new GameObject[(int)ColorKind.Random];
        for (int i = 1; i < result.Length; i++)
        {
            result[i] = Prefab(parent, kind + (ColorKind)i);
            if (addComponent != null)
            {
                addComponent(result[i]);
            }
        }
        return result;
    }
}
