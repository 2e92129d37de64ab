/*
 * Turns damage dealt to a car into gifts that pop out of a spawn point. Damage events add to a
 * running total, and each full DamageThreshold of it queues one spawn request. PUpdate then
 * releases one queued request every spawnTime seconds. Gifts come from a pool of inactive
 * instances that grows whenever none is free.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftSpawner : MonoBehaviour, IPUpdate
{
    public EnemyCar Car;
    public float DamageThreshold = 10f;
    public int PreAlloc = 10;
    public int FinalsGift = 5;
    public Object Gift;
    public Transform SpawnPoint;
    public float UpForce = 10f;
    public float SideForce = 10f;

    const float spawnTime = 0.15f;
    protected float damage;
    float spawnTimer;
    int spawnRequests;
    protected List<Item> gifts = new List<Item>();

    protected void Awake()
    {
        for (int i = 0; i < PreAlloc; ++i)
            AddNewGift();
    }

    protected void OnEnable()
    {
        Car.OnCarDamaged += CarOnOnCarDamaged;
        damage = 0f;
        spawnRequests = 0;
        // Re-enabling the spawner hides every pooled gift, so gifts from an earlier run disappear.
        for (int i = 0; i < gifts.Count; ++i)
            gifts[i].Io.gameObject.SetActive(false);
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        spawnRequests = 0;
        damage = 0f;
        Car.OnCarDamaged -= CarOnOnCarDamaged;
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    public void PUpdate()
    {
        // The timer is capped at spawnTime. While the queue is empty it stays full, so the next
        // request spawns on the next update.
        spawnTimer = Mathf.Clamp(spawnTimer + Time.deltaTime, 0f, spawnTime);
        if (spawnRequests > 0 && Mathf.Approximately(spawnTimer, spawnTime))
        {
            spawnTimer = 0f;
            --spawnRequests;
            SpawnGift();
        }
    }

    void CarOnOnCarDamaged(bool friendlyFire, float damage)
    {
        if (damage > 0f)
        {
            this.damage += damage;
            // For example, with a threshold of 10 and an accumulated 25, this queues 2 spawns and
            // keeps 5 toward the next one.
            int spawn = Mathf.FloorToInt(this.damage / DamageThreshold);
            for (int i = 0; i < spawn; ++i)
                ++spawnRequests;
            this.damage -= spawn * DamageThreshold;
			// When the car reaches its maximum damage, a final burst is queued and further damage
			// is ignored.
			if (Car.CarDamage >= Car.CarMaxDamage)
			{
				spawnRequests += FinalsGift;
				Car.OnCarDamaged -= CarOnOnCarDamaged;
			}
                
        }
    }

    protected void SpawnGift()
    {
        for (int i = 0; i < gifts.Count; ++i)
        {
            Item item = gifts[i];
            if (!item.Io.gameObject.activeSelf)
            {
                item.Io.transform.position = SpawnPoint.position;
                item.Io.transform.rotation = SpawnPoint.rotation;
                item.Io.gameObject.SetActive(true);
                item.Io.Restore();
                Vector3 force = Vector3.up * UpForce;
                // The sine lies between -1 and 1, so the sideways push varies from -SideForce to
                // +SideForce.
                float angle = Random.Range(-Mathf.PI, Mathf.PI);
                force += new Vector3(Mathf.Sin(angle), 0f, 0f) * SideForce;
                // This turns the local up and sideways push into the spawn point's orientation.
                force = item.Io.transform.rotation * force;
                item.Rb.AddForce(force, ForceMode.Impulse);
                return;
            }
        }
        // No inactive gift was found, so the pool grows by one. The recursive call then finds the
        // new inactive item and uses it.
        AddNewGift();
        SpawnGift();
    }

    protected void AddNewGift()
    {
        Item item = new Item();
        GameObject go = Instantiate(Gift) as GameObject;
        go.transform.SetParent(transform);
        item.Io = go.GetComponent<InteractiveObject>();
        item.Rb = go.GetComponent<Rigidbody>();
        go.SetActive(false);
        gifts.Add(item);
    }

    protected class Item
    {
        public InteractiveObject Io;
        public Rigidbody Rb;
    }
}
