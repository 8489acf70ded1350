// Stand-in for the engine's joints (UnityEngine: Joint, HingeJoint, ConfigurableJoint, FixedJoint and their setting structs): they keep their settings, nothing is simulated.
namespace UnityEngine
{
    public enum ConfigurableJointMotion
    {
        Locked = 0,
        Limited = 1,
        Free = 2
    }

    /// <summary>
    /// This holds only min and max, while Unity's JointLimits also has bounciness and
    /// contactDistance.
    /// </summary>
    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    /// <summary>
    /// This holds only spring, while Unity's JointSpring also carries damper and targetPosition.
    /// </summary>
    public struct JointSpring
    {
        public float spring;
    }

    public struct JointDrive
    {
        public float positionSpring { get; set; }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 axis { get; set; } = Vector3.right;
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
        public JointSpring spring { get; set; }
    }

    public class FixedJoint : Joint
    {
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit { get; set; }
        public JointDrive xDrive { get; set; }
        public Vector3 targetPosition { get; set; }
    }
}
