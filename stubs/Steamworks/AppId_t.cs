// Stand-in for Steamworks.AppId_t (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    public struct AppId_t
    {
        internal readonly uint value;

        internal AppId_t(uint value)
        {
            this.value = value;
        }
    }
}
