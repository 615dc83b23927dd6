// Stand-in for UnityEngine.Rigidbody (not Unity's code): written from the project's calls.
// No forces: it keeps what the code writes; settings are public fields so that Instantiate copies them.

namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public RigidbodyConstraints constraints;
        public bool isKinematic;
        public bool useGravity;

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }
    }
}
