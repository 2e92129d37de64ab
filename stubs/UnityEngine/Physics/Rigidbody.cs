// Stand-in for UnityEngine's Rigidbody (engine module, see README). It keeps its values and, each
// fixed step (Physics.StepWorld), integrates gravity, the forces it was given and its velocity,
// moving its transform; it never passes below the plane y = 0.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity, m_CenterOfMass;
        Vector3 accel, deltaV, angAccel, deltaW;   // pending until the next step
        bool sleeping;

        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; sleeping = false; } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Kept but never read by Step; Unity uses it to smooth the rendered pose between fixed
        /// steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 centerOfMass { get => m_CenterOfMass; set => m_CenterOfMass = value; }
        /// <summary>
        /// centerOfMass stays at the local origin until it is set here, while Unity works it out
        /// from the attached colliders unless a script sets it.
        /// </summary>
        public Vector3 worldCenterOfMass => transform.TransformPoint(m_CenterOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                case ForceMode.VelocityChange: deltaV += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                // Torque in Force and Impulse modes is divided by mass here; Unity divides it by
                // the inertia tensor, so spin rates differ.
                case ForceMode.Force: angAccel += torque / mass; break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: deltaW += torque / mass; break;
                case ForceMode.VelocityChange: deltaW += torque; break;
            }
        }


        /// <summary>The force, plus the torque it makes about the centre of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>A push away from the explosion, falling off linearly to nothing at its radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = worldCenterOfMass - from;
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-5f ? dir / dist : Vector3.up) * explosionForce * falloff, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once here; Unity moves the body
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Sleep() { sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; accel = deltaV = angAccel = deltaW = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        /// <summary>The velocity with this step's velocity changes already given (wheel brakes read it).</summary>
        internal Vector3 PendingVelocity => m_Velocity + deltaV;

        /// <summary>One fixed step: forces and gravity into velocity, drag, constraints, then the move.</summary>
        internal void Step(float dt)
        {
            Vector3 a = accel, dv = deltaV, aa = angAccel, dw = deltaW;
            accel = deltaV = angAccel = deltaW = Vector3.zero;
            if (isKinematic || sleeping) return;

            Vector3 v = m_Velocity + dv + a * dt;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            Vector3 w = (m_AngularVelocity + dw + aa * dt) * Mathf.Clamp01(1f - angularDrag * dt);
            w = Vector3.ClampMagnitude(w, maxAngularVelocity);

            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;

            Vector3 p = transform.position + v * dt;
            if (p.y < 0f)
            {
                p.y = 0f;
                if (v.y < 0f) v.y = 0f;
            }
            m_Velocity = v;
            m_AngularVelocity = w;
            transform.position = p;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 1e-6f) transform.rotation = Quaternion.AngleAxis(angle, w.normalized) * transform.rotation;
        }
    }
}
