// Stand-in for UnityEngine.ConfigurableJoint (not Unity's code): written from the project's calls.
// A data holder (nothing is driven); settings are public fields so that Instantiate copies them.

namespace UnityEngine
{
    public sealed class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        public JointDrive xDrive;
        public JointDrive yDrive;
        public JointDrive zDrive;
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
        public Vector3 targetPosition;
        public Vector3 targetVelocity;
        public Quaternion targetRotation;
        public Vector3 targetAngularVelocity;
    }
}
