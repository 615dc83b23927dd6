// Stand-in for UnityEngine.CharacterController (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        /// <summary>
        /// Moves the transform by the horizontal part of speed (per second) over this frame's deltaTime. The
        /// stand-in has no gravity, so the character stays on its ground and the result (grounded) is true.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
            return true;
        }
    }
}
