// Stand-in for UnityEngine.WheelCollider (not Unity's code): written from the project's calls.
// Keeps what the code writes (no forces); settings are public fields so that Instantiate copies them.

namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        public float brakeTorque;
        public float motorTorque;
        public float radius = 0.5f;
        public float steerAngle;
        public float suspensionDistance = 0.3f;

        /// <summary>Revolutions per minute of a wheel rolling at the attached rigidbody's velocity along the wheel's forward axis.</summary>
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null || radius <= 0f)
                {
                    return 0f;
                }
                return Vector3.Dot(body.velocity, transform.forward) * 60f / (2f * Mathf.PI * radius);
            }
        }
    }
}
