// Stand-in for the level server's in-game menu: there is no server, so it draws nothing.
public static class ServerLevels
{
    public static void InGameMenu()
    {
    }
}
