// Stand-in for UnityEngine.TerrainCollider (not Unity's code): written from the project's calls.
// A box like every stand-in collider: the host gives it the terrain's extent through center/size.

namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
    }
}
