// Stand-in for UnityEngine.Transform (not Unity's code): written from the project's calls.
// Local position, rotation and scale under a parent; world values go through the parents (scale included).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 scale = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>Setting it turns the transform to look along the value, keeping world up on top.</summary>
        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Look(value, Vector3.up); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>Setting it keeps the world pose (see SetParent).</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        /// <summary>With worldPositionStays the world position, rotation and scale are kept, else the local ones.</summary>
        internal void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = LossyScale;
            EngineLoop.ChangeHierarchy(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                scale = newParent == null ? worldScale : Divide(worldScale, newParent.LossyScale);
            }
        }

        /// <summary>Taken off its parent without moving (the object is being destroyed).</summary>
        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        /// <summary>Component-wise product of the scales up the chain (rotated scales are not skewed).</summary>
        private Vector3 LossyScale
        {
            get { return parentTransform == null ? scale : Multiply(parentTransform.LossyScale, scale); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>The direct child of that name, or null.</summary>
        public Transform FindChild(string name)
        {
            return children.Find(child => child.name == name);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, scale);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPos + localRot * Multiply(scale, position);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(localRot) * (p - localPos), scale);
        }

        /// <summary>Rotation only: scale does not touch directions.</summary>
        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Look(worldPosition - position, worldUp);
        }

        /// <summary>The rotation whose forward is the direction and whose up lies toward upwards.</summary>
        private Quaternion Look(Vector3 direction, Vector3 upwards)
        {
            if (direction.sqrMagnitude < 1e-12f)
            {
                return rotation;
            }
            Vector3 f = direction.normalized;
            float yaw = (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI);
            float pitch = (float)(-Math.Asin(Math.Clamp(f.y, -1f, 1f)) * 180.0 / Math.PI);
            Quaternion level = Quaternion.Euler(pitch, yaw, 0f);
            // Roll about forward turns the level up onto upwards (its part square to forward).
            Vector3 from = level * Vector3.up;
            Vector3 to = upwards - f * Vector3.Dot(upwards, f);
            if (to.sqrMagnitude < 1e-12f)
            {
                return level;
            }
            float roll = Vector3.Angle(from, to) * (Vector3.Dot(Vector3.Cross(from, to), f) < 0f ? -1f : 1f);
            return Quaternion.Euler(pitch, yaw, roll);
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }
}
