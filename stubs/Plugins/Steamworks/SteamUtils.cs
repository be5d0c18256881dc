// Stand-in for Steamworks.NET's SteamUtils: the id of the running app. No real id is known here, so the stand-in runs as
// Valve's public test app (480), as a development build does with that id in its steam_appid.txt.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(480);
        }
    }
}
