/// <summary>
/// Static slots shared by the whole game for its logic, levels, game kind, progress and config;
/// CheckProjectSettings fills in a config with codename Level only while none is set.
/// </summary>
public static class The
{
    public static GameLogic gameLogic;
    public static LevelConfig level;
    public static LevelConfig nextLevel;
    public static GameKind gameKind;
    public static Progress progress;
    public static ProjectConfig config;
}

public class ProjectConfig
{
    public string codename;
}

public static class GlobalSetup
{
    public static bool bot, developer, cheats;

    public static void CheckProjectSettings()
    {
        if (The.config == null)
        {
            The.config = new ProjectConfig { codename = "Level" };
        }
    }
}

public static class EditorGui
{
    public static LevelConfig level;
}
