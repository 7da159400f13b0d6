/// <summary>
/// Shared enumerations for piece kinds, colors, cell kinds, burn types, win and loss conditions,
/// spells, wealth and transactions.
/// </summary>
public enum ItemKind
{
    None, Normal, NormalX2, Harvest, Bomb, Key, Lock, Spring, StaticObstacle, PetBox, Balloon, Obstacle, EmptyCage, Diamond
}

public enum ColorKind
{
    /// <summary>
    /// Also used as array indexes: slot 0 (None) stays empty and Random (7) is the length of the
    /// per-color prefab arrays, so only 1 to 6 are real colors.
    /// </summary>
    None = 0, Red = 1, Green = 2, Blue = 3, Yellow = 4, Purple = 5, Orange = 6, Random = 7
}

public enum CellKind
{
    Normal, Jelly, Jelly2, Jelly3, Jelly4, Chocolate, MovingJelly
}

public enum BurnKind
{
    /// <summary>
    /// Direct burns notify neighbours and pass true to Kill; Splash burns do neither.
    /// </summary>
    Direct, Splash
}

public enum WinCondition
{
    None, Scores, DestroyTargetItems, CollectTargetItems, ShowTargetItems, DestroyAllMovingJelly, DestroyAllJelly, DestroyAllChocolate
}

public enum LostCondition
{
    TimeOut, MovesOut, ManualLost, NoPossibleMoves, HarvestDroped
}

public enum SpellKind
{
    None, AirBalloon, Rocket, CrossRocket, Killer, TimeFreeze, AddMoves, AddTime, MeshMaster, Key
}

public enum GameKind
{
    None, Campaign, Editor, RandomServerLevel
}

public enum Campaign
{
    None, Main
}

public enum MusicTrackKind
{
    InGame
}

public enum WealthType
{
    LIVES, RUBIES
}

public enum TransactionType
{
    SpendLife, Cheats, BuySpell, LevelReward
}

public enum Race
{
    None
}

public enum MonsterKind
{
    None
}
