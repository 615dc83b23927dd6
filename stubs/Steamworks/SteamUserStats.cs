// Stand-in for Steamworks.SteamUserStats (not Steamworks.NET's code): written from the project's calls.
// Achievements are kept in memory; every name is known (an unset one reads as not achieved).
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        internal static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        /// <summary>Stand-in API: how often SetAchievement was called since the last reset.</summary>
        public static int SetAchievementCalls { get; internal set; }

        /// <summary>Queues a UserStatsReceived_t (OK, this app's game id) for SteamAPI.RunCallbacks on a later frame.</summary>
        public static bool RequestCurrentStats()
        {
            SteamAPI.Queue(new UserStatsReceived_t { m_nGameID = (ulong)new CGameID(SteamUtils.GetAppID()), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achievements[pchName] = true;
            SetAchievementCalls++;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }
    }
}
