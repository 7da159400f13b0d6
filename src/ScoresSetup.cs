/// <summary>
/// Compile-time constants naming the refill spell and the game's score and price values.
/// </summary>
public static class ScoresSetup
{
    public const SpellKind RefillSpell = SpellKind.Rocket;
    public const int StarPerRefillSpell = 30;
    public const int SugarChashMove = 100;
    public const int CandyScore = 10;
    public const int SpellPrice = 10;
}
