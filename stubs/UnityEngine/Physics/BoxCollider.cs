// Stand-in for UnityEngine.BoxCollider (not Unity's code): written from the project's calls.
// center and size are declared on Collider (every stand-in collider is a box); a BoxCollider starts at size 1.

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }
    }
}
