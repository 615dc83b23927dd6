// Stand-in for UnityEngine.Terrain (not Unity's code): written from the project's calls.
// Only the active terrain; its TerrainCollider (a box the host sizes) is what the code raycasts.

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        /// <summary>The first enabled terrain on an active object.</summary>
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain terrain in (Terrain[])FindObjectsOfType(typeof(Terrain)))
                {
                    if (terrain.enabled)
                    {
                        return terrain;
                    }
                }
                return null;
            }
        }
    }
}
