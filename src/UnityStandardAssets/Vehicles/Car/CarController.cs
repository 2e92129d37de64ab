/*
 * Drives a four-wheel car through WheelColliders each time Move is called with steering, throttle,
 * footbrake and a turbo factor. Move caches velocity and orientation, clamps the inputs, and
 * optionally corrects steering on ice before turning the two front wheels. It then enables or
 * disables wheels by how many are airborne, scales throttle by the speed cap, applies motor and
 * brake torque, and adds speed-proportional downforce. Start must run before Move does anything:
 * it caches the Rigidbody plus the friction curves and drag that SetGrip restores on each call.
 * CurrentSpeed and NormalizedSpeed report values refreshed only by Move.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : Singleton<CarController>
    {
        /// <summary>
        /// Fraction of the forward cap allowed when moving backwards; a 50 m/s cap becomes 37.5
        /// m/s.
        /// </summary>
        private const float maxSpeedRear = 0.75f;
        private const float k_ReversingThreshold = 0.01f;

        /// <summary>
        /// True after SetGrip(false), which makes Move pass steering through IceSteerHelper.
        /// </summary>
        public bool IsOnIce
        {
            get { return this.iceSteerHelperEnabled; }
        }

        /// <summary>
        /// Starts false, so the first EnableWheels(true) from OnEnable switches every collider on.
        /// </summary>
        public bool WheelsEnabled { get; protected set; }

        protected bool iceSteerHelperEnabled = false;

        /// <summary>
        /// This field hides Component.transform and stays null until Start assigns it. Move reads
        /// it only after its Rigidbody check, which also passes only after Start.
        /// </summary>
        protected Transform transform;

        [SerializeField] public float m_BrakeTorque;
        [SerializeField] private UnityEngine.Vector3 m_CentreOfMassOffset;
        [SerializeField] public float m_FullTorqueOverAllWheels;
        private float m_GearFactor;
        private int m_GearNum;

        [SerializeField] private float m_MaxHandbrakeTorque;
        [SerializeField] private float m_MaximumSteerAngle;
        private float m_OldRotation;
        private UnityEngine.Vector3 m_Prevpos, m_Pos;

        [SerializeField] private float m_ReverseTorque;

        public bool EmitTyreParticles;
        private Rigidbody m_Rigidbody;

        [SerializeField] private float m_SlipLimit;
        [SerializeField] public Rebirth_SpeedType m_SpeedType;

        [SerializeField] [Range(0f, 1f)] private float m_SteerHelper;

        [Range(0f, 1f)] [SerializeField] private float m_TractionControl;

        private Quaternion[] m_WheelMeshLocalRotations;

        [HideInInspector] public float suspensionsDistance;

        [SerializeField] private CarDriveType m_CarDriveType = CarDriveType.FourWheelDrive;

        [SerializeField] private float m_Downforce = 100f;

        [SerializeField] private float m_RevRangeBoundary = 1f;
        public float ForwardSlipLimit = 0.2f;

        [SerializeField] public float m_Topspeed = 200;
        public float MaxSpeedMultiplier = 1;

        [SerializeField] public UnityEngine.WheelCollider[] m_WheelColliders = new WheelCollider[4];

        [SerializeField] private GameObject[] m_WheelMeshes = new GameObject[4];

        public float AccelMultiplier = 1;

        [SerializeField] private static int NoOfGears = 5;

        public float CurrentSpeed
        {
            // Converts the cached speed in metres per second to miles per hour; 10 m/s gives about
            // 22.37.
            get { return this.velocity * 2.2369363f; }
        }

        public float MaxSpeed
        {
            // Expressed in the unit chosen by m_SpeedType; CapSpeed converts it to metres per
            // second.
            get { return this.m_Topspeed * MaxSpeedMultiplier; }
        }

        public float Revs { get; private set; }
        public float AccelInput { get; private set; }

        private void OnEnable()
        {
            // Enable wheels when object is enabled
            this.EnableWheels(true);
        }

        // Use this for initialization
        private void Start()
        {
            // WheelFrictionCurve is a struct, so the arrays filled below hold baseline copies that
            // later edits to the colliders do not change.
            this.transform = this.GetComponent<Transform>();
            this.m_WheelMeshLocalRotations = new Quaternion[4];
            // The centre-of-mass offset is applied in the Rigidbody's local space.
            this.m_WheelColliders[0].attachedRigidbody.centerOfMass = this.m_CentreOfMassOffset;

            this.m_MaxHandbrakeTorque = float.MaxValue;

            this.m_Rigidbody = this.GetComponent<Rigidbody>();
            this.suspensionsSize = this.m_WheelColliders[0].suspensionDistance;

            this.wheelFFC = new WheelFrictionCurve[m_WheelColliders.Length];
            this.wheelSFC = new WheelFrictionCurve[m_WheelColliders.Length];
            for (int i = 0; i < m_WheelColliders.Length; i++)
            {
                this.wheelFFC[i] = this.m_WheelColliders[i].forwardFriction;
                this.wheelSFC[i] = this.m_WheelColliders[i].sidewaysFriction;
            }

            for (int i = 0; i < 4; i++)
            {
            }


            //Initialize drags
            this.drag = this.m_Rigidbody.drag;
            // Baseline drag values, which SetGrip writes back before deciding whether to lower
            // them.
            this.aDrag = this.m_Rigidbody.angularDrag;
        }

        /// <summary>
        /// Each call starts from the stored baselines, so repeated SetGrip(false) calls do not
        /// compound. Forward stiffness 1.0 becomes 0.3 and sideways stiffness 1.0 becomes 0.1,
        /// while SetGrip(true) puts baseline friction and drag back. Before Start, only the ice
        /// flag changes.
        /// </summary>
        public void SetGrip(bool grip)
        {
            this.iceSteerHelperEnabled = !grip;
            if (this.wheelFFC == null) return;
            for (int i = 0; i < m_WheelColliders.Length; i++)
            {
                var wheelff = this.wheelFFC[i];
                var wheelsf = this.wheelSFC[i];
                this.m_Rigidbody.drag = this.drag;
                this.m_Rigidbody.angularDrag = this.aDrag;
                if (!grip)
                {
                    //Cutting stiffness values
                    wheelff.stiffness = wheelff.stiffness * 0.3f;
                    wheelsf.stiffness = wheelsf.stiffness * 0.1f;

                    //Apply little side drag
                    this.m_Rigidbody.drag = 0;
                    // With grip cut, drag is removed entirely and angular drag is fixed at 1.
                    this.m_Rigidbody.angularDrag = 1f;
                }

                this.m_WheelColliders[i].forwardFriction = wheelff;
                this.m_WheelColliders[i].sidewaysFriction = wheelsf;
            }
        }

        // simple function to add a curved bias towards 1 for a value in the 0-1 range
        private static float CurveFactor(float factor)
        {
            // For example, 0.5 gives 1 − 0.25 = 0.75.
            return 1 - (1 - factor) * (1 - factor);
        }


        // unclamped version of Lerp, to allow value to exceed the from-to range
        private static float ULerp(float from, float to, float value)
        {
            // From 0 to 10 with value 1.5 gives 15.
            return (1.0f - value) * from + value * to;
        }

        private UnityEngine.WheelFrictionCurve[] wheelFFC;
        private UnityEngine.WheelFrictionCurve[] wheelSFC;


        public void Move(float steering, float accel, float footbrake, float turbo = 1f)
        {
            if (this.m_Rigidbody == null) return;
            this.velocity3 = this.m_Rigidbody.velocity;
            this.velocity = UnityEngine.Vector3.Magnitude(this.velocity3);
            this.transformForward = this.transform.forward;
            this.transformUp = this.transform.up;


            steering = UnityEngine.Mathf.Clamp(steering, -1, 1);


            // Throttle itself is not clamped; only its absolute value is reported, so reversing
            // input shows as positive.
            this.AccelInput = UnityEngine.Mathf.Abs(accel);

            footbrake = UnityEngine.Mathf.Clamp(footbrake, 0, 1);


            if (this.iceSteerHelperEnabled)
            {
                // Runs after clamping and can replace the player's steering with a counter-steer
                // value.
                steering = this.IceSteerHelper(steering);
            }

            this.CurrentSteerAngle = steering * this.m_MaximumSteerAngle;
            this.NormalizedSteer = steering;
            // Only wheels 0 and 1 steer; ApplyDrive treats those as the front pair and 2 and 3 as
            // the rear.
            this.m_WheelColliders[0].steerAngle = this.CurrentSteerAngle;
            this.m_WheelColliders[1].steerAngle = this.CurrentSteerAngle;

            this.SteerHelper();
            // With accel 1, a CapSpeed factor of 0.6, turbo 1.5 and multiplier 1, the wheels
            // receive 0.9.
            accel = accel * CapSpeed() * turbo * AccelMultiplier;
            this.ApplyDrive(accel, footbrake);

            this.AddDownForce();
            this.CheckForWheelSpinV2();
        }

        /// <summary>
        /// Turns MaxSpeed into metres per second: 200 KPH gives 55.56 and 200 MPH about 89.4, and
        /// any other speed type is used unchanged. It hard-clamps the Rigidbody's velocity at the
        /// cap. It returns a throttle factor that falls linearly over the last 5 m/s: at 53.06
        /// against 55.56, (53.06 − 50.56) / 5 = 0.5, so the factor is 0.5.
        /// </summary>
        private float CapSpeed()
        {
            var capSpeed = this.MaxSpeed;
            switch (this.m_SpeedType)
            {
                case Rebirth_SpeedType.MPH:

                    capSpeed /= 2.2369363f;
                    break;

                case Rebirth_SpeedType.KPH:
                    capSpeed /= 3.6f;
                    break;
            }

            // A car at rest also counts as backwards, so the reverse cap applies from a
            // standstill.
            bool backwards = UnityEngine.Vector3.Dot(this.velocity3, transformForward) <= 0;

            if (backwards)
            {
                capSpeed = capSpeed * maxSpeedRear;
            }

            if (this.velocity > capSpeed)
            {
                this.velocity3 = capSpeed * this.velocity3.normalized;
                this.velocity = capSpeed;
                this.m_Rigidbody.velocity = this.velocity3;
            }

            // Signed fraction of the cap; 27.78 m/s forward against 55.56 gives 0.5, and the same
            // speed backwards against the reduced cap is negative.
            this.NormalizedSpeed = this.velocity / capSpeed * ((!backwards) ? 1 : -1);
            return (1 - UnityEngine.Mathf.Clamp01(((this.velocity - (capSpeed - 5)) / 5)));
        }


        private void ApplyDrive(float accel, float footbrake)
        {
            // Four-wheel drive splits torque over all four wheels and the other types over two.
            // With 1000 torque and accel 0.9, each wheel in four-wheel drive gets 225. Brake
            // torque is applied to all four wheels regardless of drive type.
            float thrustTorque = this.m_FullTorqueOverAllWheels;
            float motorTorque;
            switch (this.m_CarDriveType)
            {
                case CarDriveType.FourWheelDrive:
                    motorTorque = accel * (thrustTorque / 4f);
                    for (int i = 0; i < 4; i++)
                    {
                        this.m_WheelColliders[i].motorTorque = motorTorque;
                    }

                    break;

                case CarDriveType.FrontWheelDrive:
                    motorTorque = accel * (thrustTorque / 2f);
                    this.m_WheelColliders[0].motorTorque = this.m_WheelColliders[1].motorTorque = motorTorque;
                    break;

                case CarDriveType.RearWheelDrive:
                    motorTorque = accel * (thrustTorque / 2f);
                    this.m_WheelColliders[2].motorTorque = this.m_WheelColliders[3].motorTorque = motorTorque;
                    break;
            }

            for (int i = 0; i < 4; i++)
            {
                this.m_WheelColliders[i].brakeTorque = this.m_BrakeTorque * footbrake;
            }
        }

        public float CurrentSteerAngle { get; private set; }

        /*BEGINNING OF PHYSICS VARIABLES*/
        public const float MaxLAV = 2f;
        /// <summary>
        /// MinLAV and MaxRotationAngleP1 set the thresholds IceSteerHelper reacts to.
        /// </summary>
        public const float MinLAV = 1.5f;
        public const float MaxRotationAngleP1 = 45f;
        public const float MaxRotationAngleP2 = 70f;
        /*END OF PHYSICS VARIABLES*/
        private float aDrag;
        private float drag;
        /// <summary>
        /// Counts airborne wheels. All grounded re-enables the wheels. All airborne while upside
        /// down disables them, and upright again re-enables them (a disabled wheel never reports
        /// grounded). A partly grounded car keeps its current state.
        /// </summary>
        private void SteerHelper()
        {
            WheelsNotGrounded = 0;
            for (int i = 0; i < 4; i++)
            {
                if (m_WheelColliders[i].isGrounded == false) WheelsNotGrounded++;
            }

            if (WheelsNotGrounded <= 0)
            {
                EnableWheels(true);

                return;
            }

            if (WheelsNotGrounded == 4)
            {
                // An upright car, including one exactly on its side, turns the wheels back on; an
                // inverted one turns them off.
                EnableWheels(UnityEngine.Vector3.Dot(UnityEngine.Vector3.up, this.transformUp) >= 0);
            }
        }

        private float velocity, previousSpeed;
        private UnityEngine.Vector3 velocity3;
        private UnityEngine.Vector3 transformUp;
        private UnityEngine.Vector3 transformForward;
        public float NormalizedSpeed;
        public float NormalizedSteer;
        public int WheelsNotGrounded;


        private float IceSteerHelper(float steering)
        {
            // helps the car stay on track when friction is low

            if (this.velocity < 5) return steering;
            // Below 5 m/s steering is returned unchanged, which also keeps LookRotation from
            // receiving a near-zero velocity.
            Quaternion velRotation = UnityEngine.Quaternion.LookRotation(this.velocity3, Vector3.up);
            Quaternion transRotation = UnityEngine.Quaternion.LookRotation(transformForward, Vector3.up);
            var angle = UnityEngine.Quaternion.Angle(velRotation, transRotation);
            var angularVelocity = this.m_Rigidbody.angularVelocity;
            var angularMag = angularVelocity.magnitude;
            float AVSign = -UnityEngine.Mathf.Sign(angularVelocity.y);

            // Angular speed 1.5 gives 0 and 2.0 gives 1. At 1.75 with yaw rate positive, AVSign is
            // −1 and fractionAV 0.5, so input 0.2 becomes max(0.5, −0.2) × −1 = −0.5, while input
            // −0.8 stays −0.8.
            float fractionAV = UnityEngine.Mathf.Clamp01((angularMag - CarController.MinLAV) / 0.5f);
            if (fractionAV > 0) steering = UnityEngine.Mathf.Max(fractionAV, steering * AVSign) * AVSign;

            // Applies only while velocity and facing differ by more than 45 and less than 90
            // degrees, and only if the projected rotation does not widen that gap.
            if (angle > CarController.MaxRotationAngleP1 && angle < 90)
            {
                Quaternion projection = UnityEngine.Quaternion.Euler(angularVelocity);
                var finalAngle = UnityEngine.Quaternion.Angle(velRotation * projection, transRotation);
                if (finalAngle <= angle)
                {
                    float fractionAngle = UnityEngine.Mathf
                        .Clamp01((angle - CarController.MaxRotationAngleP1) /
                            (25f));
                    // The square root boosts small slides: a 56.25-degree gap gives (11.25 / 25) =
                    // 0.45, then about 0.67, and 70 degrees or more gives 1.
                    fractionAngle = UnityEngine.Mathf.Pow(fractionAngle, 0.5f);
                    steering = UnityEngine.Mathf.Max(fractionAngle, steering * AVSign) * AVSign;
                }
            }

            return steering;
        }

        private void AddDownForce()
        {
            // Downforce grows with speed: with 100 and 20 m/s the push is 2000 along the car's
            // down direction, and it is skipped while the wheels are disabled.
            if (this.WheelsEnabled) this.m_Rigidbody.AddForce(-this.transformUp * this.m_Downforce * this.velocity);
        }

        public bool Skidding { get; private set; }
        public float BrakeInput { get; private set; }

        private void CheckForWheelSpinV2()
        {
            // previousSpeed updates only past this check, so the speed change is measured against
            // the last call that got through.
            if (!this.EmitTyreParticles) return;
            //Adding previous speed
            var c = UnityEngine.Mathf.Abs(this.velocity - previousSpeed) * Time.fixedDeltaTime * 20;
            this.previousSpeed = this.velocity;
            // Scaled by speed up to 5 m/s; at 2.5 m/s the value is halved.
            c = UnityEngine.Mathf.Lerp(0, c, UnityEngine.Mathf.Clamp01(this.velocity / 5));
            // Only the rear wheels, indices 2 and 3, are checked for sideways slip beyond
            // m_SlipLimit.
            for (int i = 2; i < 4; i++)
            {
                bool slipping = false;
                WheelHit wheelHit;
                m_WheelColliders[i].GetGroundHit(out wheelHit);
                var excessSlip = UnityEngine.Mathf.Abs(wheelHit.sidewaysSlip) - m_SlipLimit;
                if (excessSlip >= 0) slipping = true;
                if (slipping)
                {
                    if (!AnySkidSoundPlaying())
                    {
                        continue;
                    }
                }
            }
        }

        private bool AnySkidSoundPlaying()
        {
            for (int i = 0; i < 4; i++)
            {
            }

            return false;
        }

        private float suspensionsSize;

        private void CalculateSuspensionsDistance()
        {
            // With a size of 0.3 and 25 m/s the result is 0.3 − 0.1 = 0.2; above 75 m/s it turns
            // negative.
            this.suspensionsDistance = this.suspensionsSize -
                                       this.m_WheelColliders[0].attachedRigidbody.velocity.magnitude / 250.0f;
        }

        protected void EnableWheels(bool enable)
        {
            // Colliders are touched only when the requested state differs, so calling this on
            // every Move costs nothing while the state holds.
            if (WheelsEnabled != enable)
            {
                WheelsEnabled = enable;
                for (int i = 0; i < m_WheelColliders.Length; i++)
                {
                    this.m_WheelColliders[i].enabled = enable;
                }
            }
        }
    }
}
