// Stand-in for UnityEngine's Collider family (engine module, see README): Collider, BoxCollider,
// SphereCollider, CapsuleCollider, MeshCollider, WheelCollider. They keep their shape values and
// give world bounds from their transform; a WheelCollider is grounded when its centre is within
// radius + suspensionDistance of the plane y = 0 and then drives its Rigidbody (Physics.StepWorld).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Bounds.FromLocalBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxAbs(transform.lossyScale)));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return Bounds.FromLocalBox(transform, center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds => sharedMesh != null ? Bounds.FromLocalBox(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds;
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        float substepsSpeedThreshold; int substepsBelow, substepsAbove;

        Vector3 WheelCenter => transform.TransformPoint(center);
        public override Bounds bounds => new Bounds(WheelCenter, Vector3.one * (2f * radius));
        public bool isGrounded => enabled && gameObject.activeInHierarchy && WheelCenter.y <= radius + suspensionDistance + 1e-3f;

        /// <summary>The wheel's rolling direction: its forward turned about its up by steerAngle.</summary>
        public Vector3 SteeredForward => Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;

        public float rpm
        {
            get
            {
                Rigidbody rb = attachedRigidbody;
                if (rb == null || radius <= 0f) return 0f;
                return Vector3.Dot(rb.GetPointVelocity(WheelCenter), SteeredForward) / (2f * Mathf.PI * radius) * 60f;
            }
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            if (!isGrounded) return false;
            Vector3 c = WheelCenter, fwd = SteeredForward, side = Vector3.Cross(Vector3.up, fwd).normalized;
            Rigidbody rb = attachedRigidbody;
            Vector3 v = rb != null ? rb.GetPointVelocity(c) : Vector3.zero;
            hit = new WheelHit
            {
                point = new Vector3(c.x, 0f, c.z), normal = Vector3.up, forwardDir = fwd, sidewaysDir = side,
                force = rb != null ? rb.mass * Physics.gravity.magnitude : 0f,
                sidewaysSlip = Vector3.Dot(v, side),
            };
            return true;
        }

        /// <summary>The wheel's centre lowered to rest on the plane (within its suspension) and its rotation with steer.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = WheelCenter;
            float lowest = pos.y - suspensionDistance;
            if (lowest > radius) pos.y = lowest; else if (pos.y > radius) pos.y = radius;
            quat = Quaternion.AngleAxis(steerAngle, transform.up) * transform.rotation;
        }

        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold)
        {
            substepsSpeedThreshold = speedThreshold; substepsBelow = stepsBelowThreshold; substepsAbove = stepsAboveThreshold;
        }

        /// <summary>Grounded: motorTorque / radius pushes the body along the steered forward; brakeTorque slows it;
        /// grip cancels the body's sideways velocity; a wheel ahead of the centre of mass sets the body's yaw rate
        /// from its steer angle and the forward speed (wheelbase twice its reach).</summary>
        internal void Drive(float dt)
        {
            Rigidbody rb = attachedRigidbody;
            if (rb == null || rb.isKinematic || !isGrounded || radius <= 0f) return;
            Vector3 fwd = SteeredForward, right = rb.transform.right;
            rb.AddForce(right * (-Vector3.Dot(rb.PendingVelocity, right) * Mathf.Clamp01(sidewaysFriction.stiffness)), ForceMode.VelocityChange);
            float reach = Vector3.Dot(WheelCenter - rb.worldCenterOfMass, rb.transform.forward);
            if (reach > 0.1f)
            {
                Vector3 w = rb.angularVelocity;
                w.y = Vector3.Dot(rb.PendingVelocity, rb.transform.forward) * Mathf.Tan(steerAngle * Mathf.Deg2Rad) / (2f * reach);
                rb.angularVelocity = w;
            }
            if (motorTorque != 0f) rb.AddForce(fwd * (motorTorque / radius));
            if (brakeTorque > 0f)
            {
                float along = Vector3.Dot(rb.PendingVelocity, fwd);
                float cut = Mathf.Min(Mathf.Abs(along), brakeTorque / radius / rb.mass * dt);
                rb.AddForce(fwd * (-Mathf.Sign(along) * cut), ForceMode.VelocityChange);
            }
        }
    }
}
