// Stand-in for Steamworks.Callback<T> (not Steamworks.NET's code): written from the project's calls.

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private Callback()
        {
        }

        /// <summary>Registers func for every T that SteamAPI.RunCallbacks delivers.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            SteamAPI.Register(result =>
            {
                if (result is T)
                {
                    func((T)result);
                }
            });
            return new Callback<T>();
        }
    }
}
