// Stand-in for Steamworks.NET's SteamManager: the in-memory Steam client is always running.
public static class SteamManager
{
    public static bool Initialized
    {
        get { return true; }
    }
}
