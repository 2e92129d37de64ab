// Stand-in for Unity Standard Assets' CarAIControl (Vehicles/Car: an AI driver for a car).
// A small working replacement: each FixedUpdate it steers its car toward its target through the
// car controller on the same GameObject. That controller is the game's own
// UnityStandardAssets.Vehicles.Car.CarController, which this assembly cannot name, so it is found
// by its public Move(float steering, float accel, float footbrake, float turbo) method.
// Steering follows the angle to the target (clamped to [-1, 1]) with full throttle; a car that
// stays stuck backs up for a moment; `confused` steers at random, `randomMovement` wanders
// around the straight line to the target.
using System.Reflection;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarAIControl : MonoBehaviour
	{
		public bool confused;
		public bool randomMovement;

		[SerializeField] private float m_SteerSensitivity = 0.05f;  // steer per degree off the target
		[SerializeField] private float m_WanderAmount = 0.5f;       // extra steer while randomMovement
		[SerializeField] private float m_RandomSteerPeriod = 0.5f;  // seconds between random steer picks
		[SerializeField] private float m_StuckSpeed = 1f;           // m/s under which the car counts as stuck
		[SerializeField] private float m_StuckTime = 1.5f;          // seconds stuck before backing up
		[SerializeField] private float m_ReverseTime = 1f;          // seconds spent backing up

		[SerializeField] private Transform m_Target;

		[System.NonSerialized] private Component m_Controller;
		[System.NonSerialized] private MethodInfo m_Move;
		[System.NonSerialized] private Rigidbody m_Rigidbody;
		private float m_RandomSteer;
		private float m_RandomTimer;
		private float m_StuckTimer;
		private float m_ReverseTimer;

		private void Awake ()
		{
			FindController ();
		}

		public void SetTarget (Transform target)
		{
			m_Target = target;
		}

		private void FindController ()
		{
			m_Rigidbody = GetComponent<Rigidbody> ();
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour> ()) {
				if (behaviour == null || behaviour == this) {
					continue;
				}
				MethodInfo move = behaviour.GetType ().GetMethod ("Move", BindingFlags.Public | BindingFlags.Instance, null,
					new[] { typeof(float), typeof(float), typeof(float), typeof(float) }, null);
				if (move != null) {
					m_Controller = behaviour;
					m_Move = move;
					return;
				}
			}
		}

		private void Drive (float steering, float accel, float footbrake)
		{
			m_Move.Invoke (m_Controller, new object[] { steering, accel, footbrake, 1f });
		}

		private void FixedUpdate ()
		{
			if (m_Move == null || m_Controller == null) {
				FindController ();
				if (m_Move == null) {
					return;
				}
			}

			if (m_Target == null) {
				// Nothing to chase: stand still.
				Drive (0f, 0f, 1f);
				return;
			}

			float dt = Time.deltaTime;

			Vector3 localTarget = transform.InverseTransformPoint (m_Target.position);
			float targetAngle = Mathf.Atan2 (localTarget.x, localTarget.z) * Mathf.Rad2Deg;
			float steer = Mathf.Clamp (targetAngle * m_SteerSensitivity, -1f, 1f);
			float accel = 1f;

			if (confused || randomMovement) {
				m_RandomTimer -= dt;
				if (m_RandomTimer <= 0f) {
					m_RandomTimer = m_RandomSteerPeriod;
					m_RandomSteer = Random.Range (-1f, 1f);
				}
				if (confused) {
					steer = m_RandomSteer;
				} else {
					steer = Mathf.Clamp (steer + m_RandomSteer * m_WanderAmount, -1f, 1f);
				}
			}

			if (m_ReverseTimer > 0f) {
				// Backing up: opposite throttle, and opposite steering to turn the nose the right way.
				m_ReverseTimer -= dt;
				accel = -1f;
				steer = -steer;
			} else if (m_Rigidbody != null) {
				if (m_Rigidbody.velocity.magnitude < m_StuckSpeed) {
					m_StuckTimer += dt;
					if (m_StuckTimer > m_StuckTime) {
						m_StuckTimer = 0f;
						m_ReverseTimer = m_ReverseTime;
					}
				} else {
					m_StuckTimer = 0f;
				}
			}

			Drive (steer, accel, 0f);
		}
	}
}
