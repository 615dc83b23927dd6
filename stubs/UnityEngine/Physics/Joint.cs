// Stand-in for UnityEngine.Joint (not Unity's code): written from the project's calls.
// A data holder (nothing is driven, nothing breaks); settings are public fields so that Instantiate copies them.

namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public Vector3 connectedAnchor;
        public float breakForce;
        public float breakTorque;
    }
}
