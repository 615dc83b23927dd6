// Stand-in for Steamworks.SteamUtils (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    public static class SteamUtils
    {
        /// <summary>The stand-in's app id (the SDK's test id).</summary>
        public static AppId_t GetAppID()
        {
            return new AppId_t(480);
        }
    }
}
