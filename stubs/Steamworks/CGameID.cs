// Stand-in for Steamworks.CGameID (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    /// <summary>The game id of an application: its app id.</summary>
    public struct CGameID
    {
        private readonly ulong id;

        public CGameID(AppId_t nAppID)
        {
            id = nAppID.value;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.id;
        }
    }
}
