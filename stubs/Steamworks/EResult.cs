// Stand-in for Steamworks.EResult (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }
}
