// Stand-in for UnityEngine.Ray (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 unitDirection;

        /// <summary>The direction is normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            unitDirection = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get { return unitDirection; } set { unitDirection = value.normalized; } }
    }
}
