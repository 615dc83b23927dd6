// Stand-in for UnityEngine.WWW (not Unity's code): written from the project's calls.
using System.Net;

namespace UnityEngine
{
    public static class WWW
    {
        /// <summary>URL form encoding: spaces become '+', other reserved characters %XX.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
