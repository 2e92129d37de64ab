/*
 * Runs an explosive drop that blows up on contact with an enemy car or the player's car, or by
 * itself once its lifetime ends. PUpdate and OnCollisionEnter both end in Explode, which plays
 * effects and returns the object through DropItem.ReturnItem.
 */
using UnityEngine;

public class GearDropPhysics : MonoBehaviour, IPUpdate
{

	public float damage;
	public float persistence;
	public DropItem.Item Item;

	/// <summary>
	/// Raised only by Detonated, so only on contact hits by a HelicopterBarrel and never on
	/// timeout.
	/// </summary>
	public static event System.Action ExplosiveDetonated;

	protected float timer;

	protected void OnEnable()
	{
		timer = 0f;
		DefaultPUpdate.AddDynamicPUpdate(this);
	}

	protected void OnDisable()
	{
		DefaultPUpdate.RemoveDynamicPUpdate(this);
	}

	public void PUpdate()
	{
		timer += Time.deltaTime;
		if (timer >= persistence)
		{
			Explode();
		}
	}

	protected void OnCollisionEnter(Collision collision)
	{
		GameObject go = collision.collider.gameObject;
		int layer = go.layer;
		if (layer == GameLayers.EnemyCarsLayer.Value)
		{
			EnemyCar car;
			if (EnemyCar.GetCar(go, out car))
			{
				// Enemy hit: damage with the true flag, a 600 impulse from the drop's position
				// with radius 100, then detonation.
				car.AddDamage(this.damage, true);
				car.Rigidbody.AddExplosionForce(600f, this.transform.position, 100f, 0f, ForceMode.Impulse);
				Detonated();
				Explode();
			}
		}
		else if (layer == GameLayers.CarsLayer.Value)
		{
			// Touching the player's car only notifies CarScript; no damage is applied here.
			CarScript.Instance.ExplosiveTriggered(this.transform);
			Detonated();
			Explode();
		}
	}

	protected void Explode()
	{
		Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, this.transform.position, null, true);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, this.transform.position, false, true);
		DropItem.ReturnItem(Item, this.gameObject);
	}

	protected void Detonated()
	{
		if (Item == DropItem.Item.HelicopterBarrel && ExplosiveDetonated != null)
			ExplosiveDetonated();
	}
}
