// Stand-in for Steamworks.UserStatsReceived_t (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    /// <summary>The answer to SteamUserStats.RequestCurrentStats.</summary>
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }
}
