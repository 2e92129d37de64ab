/*
 * Keeps the catalog of cars and gear in parallel arrays and tracks, per item, whether it is
 * locked, not yet owned or owned, saving unlocks and ownership in PlayerPrefs as comma-separated
 * index lists. Awake first builds rarity-ordered index lists and fills the availability lists with
 * starting states, then applies the saved unlock lists and after them the saved ownership lists.
 * Start counts owned items, sends the counts as analytics events and only then flags the manager
 * as initialized. AddCar, AddGear, UnlockCar and UnlockGear append to the saved lists and re-run
 * the matching check to refresh the in-memory state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using System.Text;

public class ItemManager : Singleton<ItemManager> {

    /// <summary>
    /// Set true only at the end of Start, once Awake has built the availability lists and the owned
    /// counts have been reported.
    /// </summary>
    public bool Initialized { get; private set; }

    #region Variables
    public int carNum;
    public int gearNum;
    /// <summary>
    /// Every car array shares one car index; loops below take their bounds from carMesh, carName or
    /// carSprite and index the other arrays with it, so all car arrays must have the same length.
    /// </summary>
    public Sprite[] carSprite;                // Sprite of car
    public GameObject[] carMesh;              // Mesh of car
    public string[] carName;                  // Name of car
    public Rarity[] carRarity;                // Rarity of car from common to mysterious
    public Price[] carPrice;                  // Price tag tier on purchase
    public string[] carTagline;               // Character primary ability (ex. More speed)
    public bool[] carGift;
    public int[] carPurchaseId;
    /// <summary>
    /// Compared against a store bundle ID in RestoreItem to find which car to grant.
    /// </summary>
    public string[] carIosBundleId;
    public int[] carSpeed;                    // Speed attribute number
    public int[] carAgility;                  // Agility attribute number
    public int[] carSuspensions;              // Suspensions attribute number
    public int[] carTraction;                 // Traction attribute number
    public int[] carAcceleration;             // Acceleration attribute number
    public int[] carResistance;               // Resistance attribute number

    /// <summary>
    /// Enemy arrays share their own index, separate from the player car index.
    /// </summary>
    public GameObject[] enemyCarMesh;         // AI cars used in boss dialogues
    public string[] enemyCarName;             // AI cars names boss dialogues
    public int[] enemyCarSpeed;               // AI cars speed attribute
    public int[] enemyCarAgility;             // AI cars agility attribute
    public int[] enemyCarSuspensions;         // AI cars suspension attribute
    public int[] enemyCarTraction;            // AI cars traction attribute
    public int[] enemyCarAcceleration;        // AI cars acceleration attribute
    public int[] enemyCarResistance;          // AI cars resistance attribute

    /// <summary>
    /// Gear arrays follow the same rule with one gear index; bounds come from gearMesh, gearName or
    /// gearSprite.
    /// </summary>
    public Sprite[] gearSprite;
    public GameObject[] gearMesh;
    public string[] gearName;
    public Rarity[] gearRarity;
    public Price[] gearPrice;
    public string[] gearTagline;
    public bool[] gearGift;
    public int[] gearPurchaseId;
    public string[] gearIosBundleId;
    public int[] gearDamage;
    public GearRate[] gearRate;
    public GearDamageType[] gearDamageType;
    public int[] gearActivationDist;
    public int[] gearProtection;
    public int[] gearCooldown;
    public GearSocketPos[] gearSocketPos;

    public string[] itemsOwned; // MA NON UTILIZZATO
        #endregion

    #region Enums
    /// <summary>
    /// As set in this class: Locked starts on Mysterious items, NotAvailable marks every other
    /// unowned item and any unlocked one, Available marks owned items; the Mysterious value is
    /// never assigned here.
    /// </summary>
    public enum ItemAvailability { Available, NotAvailable, Locked, Mysterious }
    public enum Rarity { Common, Uncommon, Rare, Mysterious }
    public enum Price { Free, Tier1, Tier2, Tier3, Tier4 }
    public enum GearRate { NA, Permanent, SingleShot, Continuous, OneSec, ThreeSecs, FiveSecs }
    public enum GearDamageType { NA, Contact, PerSecond, Hit, HitArea, HitContactArea, Electrical }
    public enum GearSocketPos { NA, Front, Center, Rear, All }
    #endregion

    #region Catalog Lists
    /// <summary>
    /// Indexed by the original car index, not by ordered position; OrderCarIndex appends one entry
    /// per car and every Check method writes into it by index, so it must be filled first.
    /// </summary>
    [HideInInspector] public List<ItemAvailability> carAvailability = new List<ItemAvailability>();
    [HideInInspector] public List<ItemAvailability> gearAvailability = new List<ItemAvailability>();
    /// <summary>
    /// Car indices grouped Common, Uncommon, Rare, Mysterious, each group in ascending index, e.g.
    /// rarities [Rare, Common, Common, Uncommon] give [1, 2, 3, 0].
    /// </summary>
    [HideInInspector] public List<int> carIndexOrdered;               // Organized by rarity and index
    [HideInInspector] public List<int> gearIndexOrdered;              // Organized by rarity and index
    /// <summary>
    /// Positions in carIndexOrdered that close a rarity group; for the example above this holds [1,
    /// 2], the last Common slot and the last Uncommon slot.
    /// </summary>
    [HideInInspector] public List<int> carSpacesId;                   // List of Id to create spaces between rarity levels
    [HideInInspector] public List<int> gearSpacesId;                  // List of Id to create spaces between rarity levels
    #endregion

    public Dictionary<int, int> carPositionById = new Dictionary<int, int>();
    public Dictionary<int, int> gearPositionById = new Dictionary<int, int>();

    #region Uniqueness
    /// <summary>
    /// Owned totals from the last CheckOwnedCars or CheckOwnedGears call.
    /// </summary>
    private int carCounter;
    private int gearCounter;
    #endregion

    protected void Awake()
    {
		// Sets the singleton's stored instance to this component before the catalog is built.
		_instance = this;
        // Order By Rarity
        OrderCarIndex();
        OrderGearIndex();

        // Permanent Locks
        CheckCarLocks();
        CheckGearLocks();

        // Editor View
        CheckCarAvailability();
        CheckGearAvailability();
    }

    protected void Start()
    {
        // Counting runs in Start, after every Awake, so the availability lists are already
        // restored from PlayerPrefs.
        CheckOwnedCars();
        CheckOwnedGears();
        Initialized = true;
    }

    #region Available Status
    public void CheckCarAvailability()
    {
        // The saved string lists owned car indices, e.g. "0,3"; when the key is missing the
        // default "0" makes car 0 owned, and an empty saved string leaves everything unchanged.
        string owned = PlayerPrefs.GetString("CarsOwned", "0");

        if (owned != string.Empty)
        {
            string[] subs = owned.Split(',');
            List<int> indices = new List<int>();

            for(int i=0; i<subs.Length; i++)
            {
                // int.Parse throws on any entry that is not an integer, including the empty piece
                // a trailing comma leaves.
                indices.Add(int.Parse(subs[i]));
            }

            for (int u = 0; u < carName.Length; u++)
            {
                // Listed indices beyond the catalog are ignored and duplicates have no effect;
                // cars not listed keep their current state, so this never removes ownership.
                if (indices.Exists(x => x == u))
                {
                    carAvailability[u] = ItemAvailability.Available;
                }
            }
        }
    }

    public void CheckGearAvailability()
    {
        // With no saved key, gears 0 and 5 count as owned.
        string owned = PlayerPrefs.GetString("GearsOwned", "0,5");

        if (owned != string.Empty)
        {
            string[] subs = owned.Split(',');
            List<int> indices = new List<int>();

            for (int i = 0; i < subs.Length; i++)
            {
                indices.Add(int.Parse(subs[i]));
            }

            for (int u = 0; u < gearName.Length; u++)
            {
                if (indices.Exists(x => x == u))
                {
                    // Both branches set Available, so a listed gear becomes owned whatever its
                    // previous state.
                    if (gearAvailability[u] == ItemAvailability.Locked)
                    {
                        gearAvailability[u] = ItemAvailability.Available;
                    }
                    else
                        gearAvailability[u] = ItemAvailability.Available;
                }
            }
        }
    }

    public void CheckCarLocks()
    {
        // Unlock list, default "0"; a listed car that is not owned moves to NotAvailable, which is
        // how a Locked Mysterious car becomes a regular unowned one.
        string unlocked = PlayerPrefs.GetString("CarsUnlocked", "0");

        if (unlocked != string.Empty)
        {
            string[] subs = unlocked.Split(',');
            List<int> indices = new List<int>();

            for (int i = 0; i < subs.Length; i++)
            {
                indices.Add(int.Parse(subs[i]));
            }

            for (int u = 0; u < carName.Length; u++)
            {
                if (indices.Exists(x => x == u)) 
                {
                    // Owned cars are skipped so applying unlocks after a purchase cannot demote
                    // them.
                    if (carAvailability[u] != ItemAvailability.Available)
                    {
                        carAvailability[u] = ItemAvailability.NotAvailable;
                    }
                } 
            }
        }
    }

    public void CheckGearLocks()
    {
        string unlocked = PlayerPrefs.GetString("GearsUnlocked", "0");

        if (unlocked != string.Empty)
        {
            string[] subs = unlocked.Split(',');
            List<int> indices = new List<int>();

            for (int i = 0; i < subs.Length; i++)
            {
                indices.Add(int.Parse(subs[i]));
            }

            for (int u = 0; u < gearName.Length; u++)
            {
                if (indices.Exists(x => x == u))
                {
                    if (gearAvailability[u] != ItemAvailability.Available)
                    {
                        gearAvailability[u] = ItemAvailability.NotAvailable;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An owned car returns early, so it is not appended again; otherwise the index is appended,
    /// e.g. "0,2" plus 4 gives "0,2,4", and the availability check re-reads the list so the car
    /// becomes Available even if it was Locked.
    /// </summary>
    public void AddCar(int index)
    {
        if (IsCarAvailable(index)) return;

        string owned = PlayerPrefs.GetString("CarsOwned", "0");
        string newOwned;
        // An empty saved string gets the bare index, avoiding a leading comma that int.Parse would
        // reject.
        if (owned == string.Empty)
        {
            newOwned = owned + index;
        }
        else
        {
            newOwned = owned + "," + index;
        }
        PlayerPrefs.SetString("CarsOwned", newOwned);
        CheckCarAvailability();
    }

    /// <summary>
    /// Same flow as AddCar on the GearsOwned key, with the same "0,5" default.
    /// </summary>
    public void AddGear(int index)
    {
        if (IsGearAvailable(index)) return;

        string owned = PlayerPrefs.GetString("GearsOwned", "0,5");
        string newOwned;
        if (owned == string.Empty)
        {
            newOwned = owned + index;
        }
        else
        {
            newOwned = owned + "," + index;
        }
        PlayerPrefs.SetString("GearsOwned", newOwned);
        CheckGearAvailability();
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside the availability list.
    /// </summary>
    public bool IsCarLocked(int index)
    {
        return carAvailability[index] == ItemAvailability.Locked;
    }

    public bool IsCarAvailable(int index)
    {
        return carAvailability[index] == ItemAvailability.Available;
    }

    /// <summary>
    /// Acts only on a Locked car, so calling it on an unowned or owned car does nothing; the index
    /// is appended to CarsUnlocked and CheckCarLocks moves it to NotAvailable.
    /// </summary>
    public void UnlockCar(int index)
    {
        if (!IsCarLocked(index)) return;

        string unlocked = PlayerPrefs.GetString("CarsUnlocked", "0");
        string newUnlocked;
        if (unlocked == string.Empty)
        {
            newUnlocked = unlocked + index;
        }
        else
        {
            newUnlocked = unlocked + "," + index;
        }
        PlayerPrefs.SetString("CarsUnlocked", newUnlocked);
        CheckCarLocks();
    }

    public bool IsGearLocked(int index)
    {
        return gearAvailability[index] == ItemAvailability.Locked;
    }

    public bool IsGearAvailable(int index)
    {
        return gearAvailability[index] == ItemAvailability.Available;
    }

    /// <summary>
    /// Gear counterpart of UnlockCar on the GearsUnlocked key.
    /// </summary>
    public void UnlockGear(int index)
    {
        if (!IsGearLocked(index)) return;

        string unlocked = PlayerPrefs.GetString("GearsUnlocked", "0");
        string newUnlocked;
        if (unlocked == string.Empty)
        {
            newUnlocked = unlocked + index;
        }
        else
        {
            newUnlocked = unlocked + "," + index;
        }
        PlayerPrefs.SetString("GearsUnlocked", newUnlocked);
        CheckGearLocks();
    }
    #endregion
    
    #region Ordering
    /// <summary>
    /// Runs six passes over the cars: passes 0 to 3 append indices of Common, Uncommon, Rare and
    /// Mysterious cars in turn, pass 4 walks the finished ordering to record group ends, and pass 5
    /// appends each car's starting availability in original index order.
    /// </summary>
    private void OrderCarIndex()
    {
        Rarity lastRarity = Rarity.Common;

        for (int pass = 0; pass < 6; pass++)
        {
            for (int i = 0; i < carMesh.Length; i++)
            {
                switch (pass)
                {
                    case 0:
                        {
                            if (carRarity[i] == Rarity.Common) carIndexOrdered.Add(i);
                            break;
                        }
                    case 1:
                        {
                            if (carRarity[i] == Rarity.Uncommon) carIndexOrdered.Add(i);
                            break;
                        }
                    case 2:
                        {
                            if (carRarity[i] == Rarity.Rare) carIndexOrdered.Add(i);
                            break;
                        }
                    case 3:
                        {
                            if (carRarity[i] == Rarity.Mysterious) carIndexOrdered.Add(i);
                            break;
                        }
                    case 4:
                        {
                            // Here i is a position in carIndexOrdered, which has one entry per car
                            // only when every rarity is one of the four listed; a group end is
                            // recorded as the slot before a change, and if the first ordered car
                            // is not Common the first entry is -1.
                            if (carRarity[carIndexOrdered[i]] != lastRarity)
                            {
                                carSpacesId.Add(i - 1);
                                lastRarity = carRarity[carIndexOrdered[i]];
                            }
                            break;
                        }
                    case 5:
                        {
                            // Mysterious cars start Locked and all others NotAvailable; this is
                            // the only place entries are added, so its count sets the list size.
                            switch (carRarity[i])
                            {
                                case Rarity.Common:
                                    {
                                        carAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Uncommon:
                                    {
                                        carAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Rare:
                                    {
                                        carAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Mysterious:
                                    {
                                        carAvailability.Add(ItemAvailability.Locked);
                                        break;
                                    }
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Same six passes as OrderCarIndex on the gear arrays, filling gearIndexOrdered, gearSpacesId
    /// and gearAvailability.
    /// </summary>
    private void OrderGearIndex()
    {
        Rarity lastRarity = Rarity.Common;

        for (int pass = 0; pass < 6; pass++)
        {
            for (int i = 0; i < gearMesh.Length; i++)
            {
                switch (pass)
                {
                    case 0:
                        {
                            if (gearRarity[i] == Rarity.Common) gearIndexOrdered.Add(i);
                            break;
                        }
                    case 1:
                        {
                            if (gearRarity[i] == Rarity.Uncommon) gearIndexOrdered.Add(i);
                            break;
                        }
                    case 2:
                        {
                            if (gearRarity[i] == Rarity.Rare) gearIndexOrdered.Add(i);
                            break;
                        }
                    case 3:
                        {
                            if (gearRarity[i] == Rarity.Mysterious) gearIndexOrdered.Add(i);
                            break;
                        }
                    case 4:
                        {
                            if (gearRarity[gearIndexOrdered[i]] != lastRarity)
                            {
                                gearSpacesId.Add(i - 1);
                                lastRarity = gearRarity[gearIndexOrdered[i]];
                            }
                            break;
                        }
                    case 5:
                        {
                            switch (gearRarity[i])
                            {
                                case Rarity.Common:
                                    {
                                        gearAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Uncommon:
                                    {
                                        gearAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Rare:
                                    {
                                        gearAvailability.Add(ItemAvailability.NotAvailable);
                                        break;
                                    }
                                case Rarity.Mysterious:
                                    {
                                        gearAvailability.Add(ItemAvailability.Locked);
                                        break;
                                    }
                            }
                            break;
                        }
                }
            }
        }
    }
    #endregion

    #region Testing
    /// <summary>
    /// Logs every car then every gear as a 1-based number, name and current availability.
    /// </summary>
    public void ListEveryItem()
    {
        for (int i = 0; i < carMesh.Length; i++)
        {
            Debug.Log((i + 1).ToString() + " - " + carName[i] + " - " + carAvailability[i]);
        }
        for (int i = 0; i < gearMesh.Length; i++)
        {
            Debug.Log((i + 1).ToString() + " - " + gearName[i] + " - " + gearAvailability[i]);
        }
    }
    #endregion

    /// <summary>
    /// Grants every car and every gear whose iOS bundle ID equals the given one; AddCar and AddGear
    /// skip items already owned, so repeated restores change nothing.
    /// </summary>
    public void RestoreItem(string bundleId)
    {
        for (int i = 0; i < carMesh.Length; i++)
        {
            if (bundleId == carIosBundleId[i])
            {
                AddCar(i);
            }
        }

        for (int i = 0; i < gearMesh.Length; i++)
        {
            if (bundleId == gearIosBundleId[i])
            {
                AddGear(i);
            }
        }
    }

    /// <summary>
    /// Counts Available cars over carSprite's length and sends the total as "OwnedCars" in a "Data"
    /// custom analytics event.
    /// </summary>
    public void CheckOwnedCars() 
    {
        carCounter = 0;
        for (int i = 0; i < carSprite.Length; i++)
        {
            if (carAvailability[i] == ItemAvailability.Available)
                carCounter++;
        }
        Dictionary<string, object> analyticsOwnedCars = new Dictionary<string, object>();
        analyticsOwnedCars.Add("OwnedCars", carCounter);

        UnityEngine.Analytics.Analytics.CustomEvent("Data", analyticsOwnedCars);
    }

    public void CheckOwnedGears()
    {
        gearCounter = 0;
        for (int i = 0; i < gearSprite.Length; i++)
        {
            if (gearAvailability[i] == ItemAvailability.Available)
                gearCounter++;
        }
        Dictionary<string, object> analyticsOwnedGears = new Dictionary<string, object>();
        // The reported gear total is one less than the counted number, e.g. owning gears 0 and 5
        // reports 1.
        analyticsOwnedGears.Add("OwnedGears", gearCounter - 1);
        UnityEngine.Analytics.Analytics.CustomEvent("Data", analyticsOwnedGears);
    }
}
