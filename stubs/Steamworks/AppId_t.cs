// Stand-in for Steamworks.AppId_t (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }
}
