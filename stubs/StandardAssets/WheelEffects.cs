// Stand-in for Unity Standard Assets' WheelEffects (Vehicles/Car: a wheel's skid trail, smoke and
// sound). The game only sets the skid trail prefab and the shared skid particle system on it
// (EnemyCar.cs); nothing in the game calls its effects, so it just holds them.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class WheelEffects : MonoBehaviour
	{
		public Transform SkidTrailPrefab;
		public ParticleSystem skidParticles;
	}
}
