/*
 * Records owned bundles as a comma-separated list of indexes in PlayerPrefs under "BundlesOwned"
 * and mirrors them into bundleAvailability. Awake and AddBundle rebuild that mirror. The rebuild
 * also sets the barrel payout from bundle 0. CheckForBundleOpening offers bundle 0 on certain run
 * counts. BuyBundle and RestoreBundles record ownership and grant the bundle's cars and gears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BundleManager : Singleton<BundleManager>
{
	
	public  Bundle[] bundle;
	/// <summary>
	/// Owned flags addressed by index into bundle; index 0 drives both the offer and the barrel
	/// payout.
	/// </summary>
	public List<bool> bundleAvailability=new List<bool>();
	public enum BundleBonus {
		None=0,
		OilX3
	}

	[Serializable]
	public class Bundle
	{
		public string name;
		public string bundleId;	
		public int[] carsToUnlock;		
		public int[] gearsToUnlock;	
		public BundleBonus bonus;
	}

	void Awake()
	{
		_instance=this;
		CheckBundleAvailability();
	}

	//method for checking bundle 
	public void CheckForBundleOpening()
	{		
		// Stops if bundle 0 is owned or the run count is not 2, 4, 6, 10 or 15; the offer also
		// stays hidden when every item of bundle 0 is already available.
		if(bundleAvailability[0])
		{
			return;
		}
		if(GameManager.runsSinceGameOpened!=2&&GameManager.runsSinceGameOpened!=4
		   &&GameManager.runsSinceGameOpened!=6&&GameManager.runsSinceGameOpened!=10&&GameManager.runsSinceGameOpened!=15)
		{
			return;
		}
		if(!IsPurchased(bundle[0]))
		{
			Utils.CallDelayCoroutine(()=>{
				ShowBundleScreen(0);
			},0.1f);
		}		
	}

	void ShowBundleScreen(int id)
	{
		if(!NativeOSManager.Instance.itemDataAvailable)
		{
			return;
		}
		ScreenManager.Instance.OpenModal(ModalScreen.ModalScreens.ModalBundle, 0);
	}

	public void BuyBundle(int id)
	{
		// Ownership is recorded first, which re-derives the payout; then only cars and gears whose
		// availability value is nonzero are added.
		AddBundle(id);
		for(int i=0;i<bundle[id].carsToUnlock.Length;i++)
		{
			if((int)ItemManager.Instance.carAvailability[bundle[id].carsToUnlock[i]]!=0)
			{
				ItemManager.Instance.AddCar(bundle[id].carsToUnlock[i]);
			}			
		}
		for(int i=0;i<bundle[id].gearsToUnlock.Length;i++)
		{            
			if((int)ItemManager.Instance.gearAvailability[bundle[id].gearsToUnlock[i]]!=0)
			{
				ItemManager.Instance.AddGear(bundle[id].gearsToUnlock[i]);
			}            
		}
		if(ModalBundle.Instance)
		{
			ModalBundle.Instance.DismissButton();
		}
	}

	public void RestoreBundles(string bundleId)
	{
		for(int i=0;i<bundle.Length;i++)
		{
			if(bundleId==bundle[i].bundleId)
			{
				// Already owned bundles are skipped, so a repeated restore adds no second entry.
				if(!bundleAvailability[i])
				{
					BuyBundle(i);
				}
			}
		}
	}

	#region Availability

	public void CheckBundleAvailability()
	{
		var bundleIds=PlayerPrefs.GetString("BundlesOwned");
		for(int i=0;i<bundle.Length;i++)
		{
			bundleAvailability.Add(false);
		}
		if(bundleIds!=string.Empty)
		{
			// Stored text such as "0,2" marks bundles 0 and 2 owned and the rest not.
			var ids=bundleIds.Split(',');            
			var list=new List<int>();
			for(int i=0;i<ids.Length;i++)
			{
				list.Add(int.Parse(ids[i]));
			}
			for(int i=0;i<bundle.Length;i++)
			{			
				if(list.Exists((index)=>index==i))
				{
					// unlocked
					bundleAvailability[i]=true;					
				}
				else
				{	
					//locked				
					bundleAvailability[i]=false;					
				}
			}
		}	
		AlterParameters();
	}

	public void AlterParameters()
	{
		if(bundleAvailability[0])
		{
			GameParams.coinsEarnedForBarrel=3;
		}
		else
		{
            GameParams.coinsEarnedForBarrel=1;
		}
	}
	#endregion

	public void AddBundle(int index)
	{        
		var bundlesOwned=PlayerPrefs.GetString("BundlesOwned");
		string newValue="";
		if(bundlesOwned==string.Empty)
		{
			// The first index goes in without a comma: "" becomes "1", and adding 3 then gives
			// "1,3".
			newValue=bundlesOwned +index;
		}
		else
		{
			newValue = bundlesOwned + "," + index;			
		}
		PlayerPrefs.SetString("BundlesOwned", newValue);
		CheckBundleAvailability();
	}

    /// <summary>
    /// True only when every car and gear is available, so a bundle with empty arrays counts as
    /// purchased.
    /// </summary>
    public bool IsPurchased(Bundle bundle)
    {
        foreach(int i in bundle.carsToUnlock)
        {
            if (!ItemManager.Instance.IsCarAvailable(i))
                return false;
        }
        foreach(int i in bundle.gearsToUnlock)
        {
            if (!ItemManager.Instance.IsGearAvailable(i))
                return false;
        }
        return true;
    }

	/// <summary>
	/// Returns bundle 0's purchase state from before unlocking all its items; Test2 does the same
	/// through AddCar and AddGear.
	/// </summary>
	public bool Test()
	{
		Bundle temp = bundle[0];
        bool isBundlePurchased = IsPurchased(temp);
		
		foreach(int i in temp.carsToUnlock)
		{
			ItemManager.Instance.UnlockCar(i);
		}
		foreach(int i in temp.gearsToUnlock)
		{
			ItemManager.Instance.UnlockGear(i);
		}

		return isBundlePurchased;
	}
	public bool Test2 ()
	{
		Bundle temp = bundle [ 0 ];
		bool isBundlePurchased = IsPurchased ( temp );
		foreach ( int i in temp.carsToUnlock )
		{
			ItemManager.Instance.AddCar ( i );
		}
		foreach ( int i in temp.gearsToUnlock )
		{
			ItemManager.Instance.AddGear ( i );
		}
		return isBundlePurchased;
	}
}
