// Stand-in for UnityEngine.Ray (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public struct Ray
    {
        /// <summary>The direction is normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }
}
