using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the player does over all runs (oil collected, flamethrower and sniper shots, gear
/// picks, wasted and busted ends) and the enemies destroyed in the current run, and unlocks the
/// cars and gears whose target is reached. The lifetime counters are saved to PlayerPrefs on every
/// assignment, like GiftManager's counters; the per-run enemy counts are not saved.
/// </summary>
public class UnlockableManager : Singleton<UnlockableManager>
{
    public enum Counter
    {
        OilCollected,
        FlametHit,
        SniperDestroy,
        NitroSelection,
        SmokeSelection,
        WastedTimes,
        BustedTimes,
        EnemyDestroyed
    }

    public enum ItemType
    {
        Car,
        Gear
    }

    /// <summary>
    /// One unlock: the item at itemIndex (of ItemManager's car or gear arrays) is unlocked once
    /// counter reaches target. For EnemyDestroyed the counter is the number of enemies of type
    /// enemy destroyed in one run.
    /// </summary>
    [Serializable]
    public class Unlock
    {
        public Counter counter;
        public EnemyManager.Enemy enemy;
        public int target;
        public ItemType itemType;
        public int itemIndex;
    }

    public List<Unlock> unlocks = new List<Unlock>();

    // The lifetime counters by Counter (all but EnemyDestroyed), saved under the counter's name.
    private readonly int[] counts = new int[(int)Counter.EnemyDestroyed];

    private void Save(Counter counter, int value)
    {
        counts[(int)counter] = value;
        PlayerPrefs.SetInt(counter.ToString(), value);
    }

    public int oilCollected { get { return counts[(int)Counter.OilCollected]; } set { Save(Counter.OilCollected, value); } }
    public int flametHit { get { return counts[(int)Counter.FlametHit]; } set { Save(Counter.FlametHit, value); } }
    public int sniperDestroy { get { return counts[(int)Counter.SniperDestroy]; } set { Save(Counter.SniperDestroy, value); } }
    public int nitroSelection { get { return counts[(int)Counter.NitroSelection]; } set { Save(Counter.NitroSelection, value); } }
    public int smokeSelection { get { return counts[(int)Counter.SmokeSelection]; } set { Save(Counter.SmokeSelection, value); } }
    public int wastedTimes { get { return counts[(int)Counter.WastedTimes]; } set { Save(Counter.WastedTimes, value); } }
    public int bustedTimes { get { return counts[(int)Counter.BustedTimes]; } set { Save(Counter.BustedTimes, value); } }

    /// <summary>
    /// Indexed by (int)EnemyManager.Enemy.
    /// </summary>
    private readonly int[] destructedEnemies = new int[(int)EnemyManager.Enemy.SIZE];

    protected void Awake()
    {
        _instance = this;

        for (int i = 0; i < counts.Length; i++)
            counts[i] = PlayerPrefs.GetInt(((Counter)i).ToString(), 0);
    }

    /// <summary>
    /// Counts one destroyed enemy of type id in this run. The check runs at once, because the
    /// count is cleared by the reload before the next run's check.
    /// </summary>
    public void EnemyDestructionTrigger(int id)
    {
        destructedEnemies[id]++;
        CheckForDoublesUnlock();
    }

    public void ResetDestructedEnemies()
    {
        Array.Clear(destructedEnemies, 0, destructedEnemies.Length);
    }

    /// <summary>
    /// Unlocks every item whose counter has reached its target. ItemManager ignores items that are
    /// not locked, so a repeated check unlocks nothing twice.
    /// </summary>
    public void CheckForDoublesUnlock()
    {
        foreach (var unlock in unlocks)
        {
            if (GetCount(unlock) < unlock.target) continue;

            if (unlock.itemType == ItemType.Car)
            {
                ItemManager.Instance.UnlockCar(unlock.itemIndex);
            }
            else
            {
                ItemManager.Instance.UnlockGear(unlock.itemIndex);
            }
        }
    }

    private int GetCount(Unlock unlock)
    {
        return unlock.counter == Counter.EnemyDestroyed ? destructedEnemies[(int)unlock.enemy] : counts[(int)unlock.counter];
    }
}
