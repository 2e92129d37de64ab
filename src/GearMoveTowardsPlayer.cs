/*
 * Moves a projectile forward on each tick and resolves hits against a chosen layer. Instances are
 * registered in GMTPRef by GameObject while enabled. On a hit, BulletHit removes the BoxCollider
 * and stops movement. PUpdate then shrinks the object until the timer passes 4 seconds and it is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class GearMoveTowardsPlayer : MonoBehaviour, IPUpdate
{

	/// <summary>
	/// Each GameObject can be registered once, because Dictionary.Add throws on a duplicate key.
	/// OnDisable removes the entry so re-enabling can add it again.
	/// </summary>
	public static Dictionary<GameObject, GearMoveTowardsPlayer> GMTPRef = new Dictionary<GameObject, GearMoveTowardsPlayer>();
	public float damage;
	public float speed;

	private float timer;
	private bool stop;

	public int TargetLayer;
	
	protected void OnEnable()
	{
		GMTPRef.Add(gameObject, this);
		DefaultPUpdate.AddDynamicPUpdate(this);
	}

	protected void OnDisable()
	{
		GMTPRef.Remove(gameObject);
		DefaultPUpdate.RemoveDynamicPUpdate(this);
	}

	public void PUpdate()
	{
		// Movement is speed units per PUpdate call, not scaled by deltaTime. After a hit, the
		// scale closes 10% of the remaining gap to zero on each call.
		if (!stop)
			transform.position += transform.forward * speed;
		else
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 0.1f);

		timer += Time.deltaTime;
		if (timer > 4f)
		{
			Destroy(this.gameObject);
		}
	}

	protected void OnTriggerEnter(Collider collider)
	{
		int layer = collider.gameObject.layer;
		if (layer == TargetLayer)
		{
			if (layer == GameLayers.EnemyCarsLayer.Value)
			{
				EnemyCar car;
				if (EnemyCar.GetCar(collider.gameObject, out car))
				{
					car.AddDamage(damage, false);
				}
			}
			else if (layer == GameLayers.CarsLayer.Value)
			{
				// The player's car takes damage through the GameManager's carDamage total rather
				// than through a method on the car.
				Singleton<GameManager>.Instance.carDamage += damage;
				CarScript.Instance.OnHit();
			}

			if (collider.attachedRigidbody != null && collider != null)
				collider.attachedRigidbody.AddExplosionForce(30000f, this.transform.position, 100f, 0f, ForceMode.Impulse);

			Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, this.transform.position, null, true);
			// Parenting to the hit collider makes the shrinking remains follow the target.
			gameObject.transform.SetParent(collider.transform);
			BulletHit();
		}
		else if (layer != GameLayers.EnemyCarsLayer.Value && layer != GameLayers.CarsLayer.Value)
		{
			Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, this.transform.position, null, true);
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, this.transform.position, false, true);
			BulletHit();
		}
	}

	void BulletHit()
	{
		Destroy(GetComponent<BoxCollider>());
		stop = true;
		// Jumping to 3.5 leaves just over half a second before the 4 second limit destroys the
		// object.
		timer = 3.5f;
	}
}
