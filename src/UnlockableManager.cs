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

    private int _oilCollected;
    public int oilCollected
    {
        get { return _oilCollected; }
        set
        {
            _oilCollected = value;
            PlayerPrefs.SetInt("OilCollected", _oilCollected);
        }
    }

    private int _flametHit;
    public int flametHit
    {
        get { return _flametHit; }
        set
        {
            _flametHit = value;
            PlayerPrefs.SetInt("FlametHit", _flametHit);
        }
    }

    private int _sniperDestroy;
    public int sniperDestroy
    {
        get { return _sniperDestroy; }
        set
        {
            _sniperDestroy = value;
            PlayerPrefs.SetInt("SniperDestroy", _sniperDestroy);
        }
    }

    private int _nitroSelection;
    public int nitroSelection
    {
        get { return _nitroSelection; }
        set
        {
            _nitroSelection = value;
            PlayerPrefs.SetInt("NitroSelection", _nitroSelection);
        }
    }

    private int _smokeSelection;
    public int smokeSelection
    {
        get { return _smokeSelection; }
        set
        {
            _smokeSelection = value;
            PlayerPrefs.SetInt("SmokeSelection", _smokeSelection);
        }
    }

    private int _wastedTimes;
    public int wastedTimes
    {
        get { return _wastedTimes; }
        set
        {
            _wastedTimes = value;
            PlayerPrefs.SetInt("WastedTimes", _wastedTimes);
        }
    }

    private int _bustedTimes;
    public int bustedTimes
    {
        get { return _bustedTimes; }
        set
        {
            _bustedTimes = value;
            PlayerPrefs.SetInt("BustedTimes", _bustedTimes);
        }
    }

    /// <summary>
    /// Indexed by (int)EnemyManager.Enemy.
    /// </summary>
    private readonly int[] destructedEnemies = new int[(int)EnemyManager.Enemy.SIZE];

    protected void Awake()
    {
        _instance = this;

        _oilCollected = PlayerPrefs.GetInt("OilCollected", 0);
        _flametHit = PlayerPrefs.GetInt("FlametHit", 0);
        _sniperDestroy = PlayerPrefs.GetInt("SniperDestroy", 0);
        _nitroSelection = PlayerPrefs.GetInt("NitroSelection", 0);
        _smokeSelection = PlayerPrefs.GetInt("SmokeSelection", 0);
        _wastedTimes = PlayerPrefs.GetInt("WastedTimes", 0);
        _bustedTimes = PlayerPrefs.GetInt("BustedTimes", 0);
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
        switch (unlock.counter)
        {
            case Counter.OilCollected: return oilCollected;
            case Counter.FlametHit: return flametHit;
            case Counter.SniperDestroy: return sniperDestroy;
            case Counter.NitroSelection: return nitroSelection;
            case Counter.SmokeSelection: return smokeSelection;
            case Counter.WastedTimes: return wastedTimes;
            case Counter.BustedTimes: return bustedTimes;
            default: return destructedEnemies[(int)unlock.enemy];
        }
    }
}
