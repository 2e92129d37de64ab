// Stand-in for UnityEngine's Joint and HingeJoint (engine module, see README): they keep their
// settings; no joint is simulated.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enablePreprocessing { get; set; } = true;
    }

    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
    }
}
