using UnityEngine;

/// <summary>
/// Keeps the consumable the player has active. While one is active the enemy spawners ask
/// canSpawn, so only the enemy the consumable calls for (enemyIdToCheck) appears; the White Rabbit
/// calls the gift car and EnemyManager brings it in close to the player. The active consumable is
/// kept in PlayerPrefs ("ActiveConsumable", a Consumables value) and read again by
/// CheckActiveConsumable.
/// </summary>
public class ConsumableManager : Singleton<ConsumableManager>
{
    public enum Consumables
    {
        None,
        WhiteRabbit
    }

    public Consumables activeType = Consumables.None;
    public bool isConsumableActive;
    public bool activeConsumableFound;
    public EnemyManager.Enemy enemyIdToCheck = EnemyManager.Enemy.GiftCar;

    protected void Awake()
    {
        _instance = this;

        CheckActiveConsumable();
    }

    /// <summary>
    /// Reads the saved consumable and sets the state the spawners read from it.
    /// </summary>
    public void CheckActiveConsumable()
    {
        activeType = (Consumables)PlayerPrefs.GetInt("ActiveConsumable", (int)Consumables.None);
        activeConsumableFound = activeType != Consumables.None;
        isConsumableActive = activeConsumableFound;

        switch (activeType)
        {
            case Consumables.WhiteRabbit:
                enemyIdToCheck = EnemyManager.Enemy.GiftCar;
                break;
        }
    }

    /// <summary>
    /// True when id is the enemy the active consumable lets spawn.
    /// </summary>
    public bool canSpawn(EnemyManager.Enemy id, EnemyManager.Enemy enemyIdToCheck)
    {
        return id == enemyIdToCheck;
    }
}
