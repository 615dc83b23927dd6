// Stand-in for UnityEngine.Camera (not Unity's code): written from the project's calls.
// Nothing is drawn: it holds its settings (public fields, so that Instantiate copies them) and does the projection
// math from its transform. Screen coordinates are pixels of Screen.width x Screen.height, origin bottom left.

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public bool hdr;
        public RenderTexture targetTexture;

        private Matrix4x4? customProjection;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in (Camera[])FindObjectsOfType(typeof(Camera)))
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Screen width / height.</summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>Perspective from fieldOfView, aspect and the clip planes until set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get { return customProjection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { customProjection = value; }
        }

        /// <summary>The inverse of the transform's position and rotation, with z flipped (the camera looks down -z).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
        }

        /// <summary>From the near plane through the viewport point (0..1, origin bottom left).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = 2f * position.x - 1f;
            float y = 2f * position.y - 1f;
            Vector3 near = inverse.MultiplyPoint(new Vector3(x, y, -1f));
            Vector3 far = inverse.MultiplyPoint(new Vector3(x, y, 1f));
            return new Ray(near, far - near);
        }

        /// <summary>Pixels (origin bottom left); z is the distance in front of the camera along its view axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Matrix4x4 view = worldToCameraMatrix;
            Vector3 ndc = (projectionMatrix * view).MultiplyPoint(position);
            float depth = -view.MultiplyPoint(position).z;
            return new Vector3((ndc.x + 1f) * 0.5f * Screen.width, (ndc.y + 1f) * 0.5f * Screen.height, depth);
        }

        /// <summary>Nothing is drawn in the stand-in, so the replacement shader changes nothing.</summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }
    }
}
