// Stand-in for UnityEngine.Collision (not Unity's code): written from the project's calls.
// The stand-in never sends collisions; a test that sends OnCollisionEnter builds one with the constructor.

namespace UnityEngine
{
    public class Collision
    {
        /// <summary>Stand-in API.</summary>
        public Collision(ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }

        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }
}
