/*
 * Holds the scene's wall and barrel traps and restores them all on request. RestoreTraps works on
 * the arrays filled by a previous GetAllTraps call. Afterwards it rescans, because each barrel
 * restore replaces its object with a new clone.
 */
using UnityEngine;

public class TrapManager : MonoBehaviour
{
    public static TrapManager Instance;

    [HideInInspector] public WallTrap[] wallTraps;
    [HideInInspector] public BarrelTrap[] barrelTraps;

    public GameObject barrelTrapPrefab;

    void Awake()
    {
        Instance = this;
    }

    public void GetAllTraps()
    {
        wallTraps = FindObjectsOfType<WallTrap>();
        barrelTraps = FindObjectsOfType<BarrelTrap>();
    }

    public void RestoreTraps()
    {
        //Destroying trap clones and restoring traps
        RestoreBarrelTraps();
        RestoreWallTraps();
        
        //Updating all traps
        GetAllTraps();
    }

    void RestoreWallTraps()
    {
        foreach (var wallTrap in wallTraps)
           wallTrap.Restore();
    }

    void RestoreBarrelTraps()
    {
        foreach (var barrelTrap in barrelTraps)
            barrelTrap.Restore();
    }
}
