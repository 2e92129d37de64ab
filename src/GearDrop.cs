/*
 * Applies a dropped gear item's effect to enemy cars that enter its trigger, and hands the item
 * back after a set lifetime. OnEnable resets the timer and registers with DefaultPUpdate, and
 * OnDisable unregisters it. PUpdate counts elapsed time, while the trigger handler applies damage,
 * stun, particles and an optional explosion.
 */
using UnityEngine;

public class GearDrop : MonoBehaviour, IPUpdate
{

	public bool damageOnly;
	public bool showSmoke;
	public float damage;
	public float persistence;
	public bool randomMovement;
	public bool explosion;
	public DropItem.Item Item;

	/// <summary>
	/// Seconds since the last OnEnable; PUpdate compares it with persistence.
	/// </summary>
	private float timer;

	void OnEnable()
	{
		// Reset on each enable so the item gets a full persistence period every time it is
		// enabled.
		timer = 0f;
		DefaultPUpdate.AddDynamicPUpdate(this);
	}

	protected void OnDisable()
	{
		DefaultPUpdate.RemoveDynamicPUpdate(this);
	}

	void OnTriggerEnter(Collider collider)
	{
		GameObject go = collider.gameObject;
		if (go.layer == GameLayers.EnemyCarsLayer.Value)
		{
			EnemyCar car;
			if (EnemyCar.GetCar(go, out car))
			{
				car.AddDamage(this.damage, false);

				// Stun path: randomMovement gives a fixed 2.5 stun with the true flag, otherwise
				// the stun lasts GearScript.Instance.stunTime with the false flag.
				if (!this.damageOnly)
				{
					if (this.randomMovement)
						car.ChangeDir(2.5f, true);
					else
						car.ChangeDir(GearScript.Instance.stunTime, false);
				}
				else
				{
					if (this.showSmoke)
						Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFallout, collider.transform.position, collider.gameObject, true);
				}
				if (this.showSmoke)
					Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, collider.transform.position, collider.gameObject, true);

				// The extra explosion particle depends only on the active gear being a GearScript
				// of subCategory NailsRain, not on this drop's own flags.
				if (Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>() != null && Singleton<GameManager>.Instance.activeGear.GetComponent<GearScript>().subCategory == GearScript.SubCategory.NailsRain)
					Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, collider.transform.position, collider.gameObject, false);

				// An explosive drop is spent on its first enemy car hit; a non-explosive drop
				// stays and can hit further cars until persistence runs out.
				if (this.explosion)
				{
					Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, transform.position, null, true);
					if (collider.attachedRigidbody != null)
						collider.attachedRigidbody.AddExplosionForce(15000f, transform.position, 10f, 0f, ForceMode.Impulse);
					Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, this.transform.position, false, true);
					DropItem.ReturnItem(Item, this.gameObject);
				}
			}
		}
	}

	public void PUpdate()
	{
		timer += Time.deltaTime;
		// With persistence 5, the item is handed back on the first PUpdate where the accumulated
		// time reaches 5 seconds.
		if (timer >= persistence)
		{
			DropItem.ReturnItem(Item, this.gameObject);
		}
	}

}
