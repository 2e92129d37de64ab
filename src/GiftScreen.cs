/*
 * Runs a paid slot-machine draw for cars and gear the player does not have yet. EnterScreen builds
 * a weighted pot of item indices from ItemManager availability and rarity. It shows the pulsing
 * buy button only when the player has at least 100 cash and the pot is not empty. GetItemFromPot
 * draws one index, grants it, stores it as the active car or gear and charges 100, then plays a
 * DOTween sequence that spins the reels onto the prize's rarity and category faces. EndAnimation,
 * called at the end of that sequence, reveals the prize. Cars and gear share one index space: cars
 * come first and gear is offset by carCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using System.Linq;

public class GiftScreen : GameScreen 
{
	#region ENUM
	public enum ItemType 
	{
		Car,
		Gear
	}
	#endregion

	#region PROPERTIES

	public GameObject buyButtonObj;
	public Button backButton,buyButton;
	public Text cashTxt;

	/// <summary>
	/// The reels show the result through their final local rotation, which GetItemFromPot sets
	/// before the spin starts.
	/// </summary>
	public Transform slotMachineTransform,raritySlotTransform,categorySlotTransform;
	public Transform mouthTransform,giftTransform;
	    
	public GameObject giftExplosion,slotMachine,gift,mouthFlames;

	public Image wonItemImage;
	public Transform wonItemTransform;
	public Text wonItemNameTxt,wonItemDescriptionTxt;

	public Image bgImage;

	public Color defaultBgColor;
	private Color newBgColor;

	public AudioSource audioSource;
	
	public CanvasGroup elementCanvas;


	private int rand,_rand;
	/// <summary>
	/// Flags are set per index as CarTake and GearTake pick items. The public counters beside them
	/// track how many flags have been set.
	/// </summary>
	public bool[] carTaken,gearTaken;
	public int _carTaken,_gearTaken;
	private int carCount,gearCount;

	private int playerCash;

	private int lastItemWon;
	private ItemType lastItemType;	

	/// <summary>
	/// Local positions of the mouth and of the gift along its path. giftOnscreen only makes sense
	/// after the gift has been reparented to this screen.
	/// </summary>
	private Vector3 mouthClosed = new Vector3(0.036f,0.195f,0f);
	private Vector3 mouthOpen = new Vector3(0.036f,0.135f,0f);

	private Vector3 giftHiddenUp = new Vector3(0.035f,0.18f,-0.021f);
	private Vector3 giftHiddenDown = new Vector3(0.035f,0.081f,-0.021f);
	private Vector3 giftVisible = new Vector3(0.035f,0.081f,0.038f);
	private Vector3 giftOnscreen = new Vector3(0,0,-300f);

	private Vector3 giftStartSize = new Vector3(0.055f,0.055f,0.055f);
	private Vector3 giftEndSize = new Vector3(120f,120f,120f);

	/// <summary>
	/// Weighted list of combined indices. An item's chance of being drawn is its number of copies
	/// divided by the pot size.
	/// </summary>
	private List<int> itemPot = new List<int>();

	private Color normalAlphaColor = new Color(1,1,1,1);

	public Material europeanFontMaterial;
	public Material russianFontMaterial;
	public Material chineseFontMaterial;

	public Font europeanFont;
	public Font russianFont;

	public MeshRenderer[] textMeshMaterial;
	#endregion

	#region OVERRIDE FUNCTIONS
	public override void EnterScreen()
	{
			screenType = GameScreens.Gift;

			// Rebuilt on every entry, so flags from an earlier visit do not carry over.
			carTaken = new bool[Singleton<ItemManager>.Instance.carMesh.Length];
			gearTaken = new bool[Singleton<ItemManager>.Instance.gearMesh.Length];

			carCount = Singleton<ItemManager>.Instance.carMesh.Length;
			gearCount = Singleton<ItemManager>.Instance.gearMesh.Length;

			Reset();
			itemPot.Clear();
			AddItemsToPot();
			
			playerCash = Singleton<GameManager>.Instance.playerCash;
			cashTxt.text = playerCash.ToString(); 

			if(Singleton<GameManager>.Instance.playerCash >= 100 && itemPot.Count > 0)
			{
				buyButtonObj.SetActive(true);
				// DOKill stops any fade left from an earlier entry before a new endless yoyo
				// starts, so the loops do not stack.
				buyButtonObj.GetComponent<Image>().DOKill();
				buyButtonObj.GetComponent<Image>().color = normalAlphaColor;
				buyButtonObj.GetComponent<Image>().DOFade(0.1f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
			}
			else
				buyButtonObj.SetActive(false);

			// Owned ids are stored as comma-separated strings. The defaults "0" and "0,5" apply
			// when a key is missing.
			string[] ownedCars = PlayerPrefs.GetString("CarsOwned", "0").Split(new char[] {','});
			string[] ownedGears = PlayerPrefs.GetString("GearsOwned", "0,5").Split(new char[] {','});

			Singleton<ItemManager>.Instance.itemsOwned = ownedCars.Concat(ownedGears).ToArray();
			
			Debug.Log("itemsowned="+Singleton<ItemManager>.Instance.itemsOwned.Length);

			// When the owned count equals all car meshes plus all gear meshes, nothing is left to
			// win, so the buy button is hidden even if the check above showed it.
			if(Singleton<ItemManager>.Instance.itemsOwned.Length == Singleton<ItemManager>.Instance.carMesh.Length + Singleton<ItemManager>.Instance.gearMesh.Length) 
			{
				Singleton<ModalManager>.Instance.ShowMessage(ScriptLocalization.Get("More vehicles coming soon!"));

				buyButtonObj.SetActive(false);
			}
		
			SwitchFontMaterial();
			// The main camera stays off while this screen is up and is turned back on in
			// LeaveScreen.
			Singleton<CameraScript>.Instance._camera.enabled = false;	
		
	}

	public override void LeaveScreen(GameScreens newOne) 
	{
		Singleton<CameraScript>.Instance._camera.enabled = true;
		ScreenTransition();
        // Only a move to Result exits here; the route to Reload exits through
        // StartGameWithWonVehicle.
        if (newOne == GameScreens.Result)
			ExitScreen();
	}
	#endregion
	
	#region PRIVATE FUNCTIONS
	private void Reset() 
	{
		slotMachine.SetActive(true);
		gift.SetActive(true);
			
		// Puts the gift back under the machine, because the reveal sequence reparents it to this
		// screen.
		giftTransform.parent = slotMachineTransform;
		mouthTransform.localPosition = mouthClosed;
		giftTransform.localScale = giftStartSize;
		giftTransform.localPosition = giftHiddenUp;

		mouthFlames.SetActive(false);

		wonItemImage.enabled = false;
		giftExplosion.SetActive(false);
		wonItemNameTxt.enabled = false;
		wonItemDescriptionTxt.enabled = false;
		bgImage.color = defaultBgColor;
	}

	private void EndAnimation() 
	{
		slotMachine.SetActive(false);
		gift.SetActive(false);
		giftExplosion.SetActive(true);

		wonItemImage.enabled = true;
		wonItemNameTxt.enabled = true;
		wonItemDescriptionTxt.enabled = true;

		// Starts flat so the OutBack ease overshoots slightly and then settles at full size.
		wonItemTransform.localScale = new Vector3(0,0,1);
		wonItemTransform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);

		// Checked again after the draw, when cash is 100 lower and the won item's copies are gone
		// from the pot.
		if(Singleton<GameManager>.Instance.playerCash >= 100 && itemPot.Count > 0) 
		{
			buyButtonObj.SetActive(true);
			buyButtonObj.GetComponent<Image>().DOKill();
			buyButtonObj.GetComponent<Image>().color = normalAlphaColor;
			buyButtonObj.GetComponent<Image>().DOFade(0.1f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
		}
		else
			buyButtonObj.SetActive(false);

		Singleton<ItemManager>.Instance.itemsOwned = PlayerPrefs.GetString("CarsOwned", "0").Split(new char[] {','}).Concat(PlayerPrefs.GetString("GearsOwned", "0,5").Split(new char[] {','})).ToArray();
		Debug.Log(Singleton<ItemManager>.Instance.itemsOwned.Length);

		bgImage.color = newBgColor;
		backButton.interactable = true;
	}

	public void Update() 
	{
		if(Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape works only while the back button is enabled, so it is ignored during a draw.
			if(backButton.IsInteractable()) 
				ReturnToMenu();
		}
	}

	public void CarTake() 
	{
		// Retries random indices until it hits a false flag. The counter check guarantees a free
		// slot exists as long as the counter equals the number of set flags. When all cars are
		// taken it falls over to GearTake; when both kinds are full it calls ItemFinished.
		if(_carTaken < carTaken.Length) 
		{
            while(true)
			{
				rand = Random.Range(0,carTaken.Length);
				if(carTaken[rand] == false)
				{
					_carTaken++;	
					Debug.Log("Car: "+rand);
					carTaken[rand] = true;
					break;
				}
            }
		}
		else
		{
		    if(_gearTaken < gearTaken.Length) 
		        GearTake();
			else
				ItemFinished();
		}
	}

	public void GearTake() 
	{
		if(_gearTaken < gearTaken.Length) 
		{
			while(true)
			{
				rand = Random.Range(0,gearTaken.Length);
				if(gearTaken[rand] == false)
				{
					_gearTaken++;
					Debug.Log("Gear: "+rand);
					gearTaken[rand] = true;
					break;
				}
            }
		}
		else 
		{
			if(_carTaken < carTaken.Length)
				CarTake();
			else
				ItemFinished();
		}
	}

	public void ItemFinished()
	{
		Debug.Log("Item finiti");
    }

	/// <summary>
	/// Only items whose availability is NotAvailable enter the pot. Copies are added by rarity:
	/// common 8, uncommon 4, rare 2, mysterious 1, and any other rarity adds none. Example: one
	/// common car and one rare gear give a pot of 10 entries, so the car is drawn 8 times in 10.
	/// </summary>
	public void AddItemsToPot() 
	{
		//determine amount per rarity (sort of exponential), i hard coded it :(
		int commonAmount = 8;
		int uncommonAmount = 4;
		int rareAmount = 2;

		//cars
		for(int i = 0; i < carCount; i++) 
		{
			if(Singleton<ItemManager>.Instance.carAvailability[i] == ItemManager.ItemAvailability.NotAvailable) 
			{
				switch(Singleton<ItemManager>.Instance.carRarity[i]) 
				{
					case ItemManager.Rarity.Common: 
						for(int j = 0; j < commonAmount; j++)
							itemPot.Add(i);
						break;
					case ItemManager.Rarity.Uncommon: 
						for(int j = 0; j < uncommonAmount; j++)
							itemPot.Add(i);
						break;
					case ItemManager.Rarity.Rare: 
						for(int j = 0; j < rareAmount; j++)
							itemPot.Add(i);
						break;
					case ItemManager.Rarity.Mysterious: 
						itemPot.Add(i);
						break;
				}
			}
		}

		//parts need to add by the amount of cars they differ in quantity this is why it says i + carCount
		for(int i = 0; i < gearCount; i++) 
		{
			// With 3 cars, gear 1 is stored as 4, and GetItemFromPot subtracts carCount to get
			// back to 1.
			if(Singleton<ItemManager>.Instance.gearAvailability[i] == ItemManager.ItemAvailability.NotAvailable) 
			{
				switch(Singleton<ItemManager>.Instance.gearRarity[i]) 
				{
					case ItemManager.Rarity.Common: 
						for(int j = 0; j < commonAmount; j++)
							itemPot.Add(i + carCount);
						break;
					case ItemManager.Rarity.Uncommon: 
						for(int j = 0; j < uncommonAmount; j++)
							itemPot.Add(i + carCount);
						break;
					case ItemManager.Rarity.Rare: 
						for(int j = 0; j < rareAmount; j++)
							itemPot.Add(i + carCount);
						break;
					case ItemManager.Rarity.Mysterious: 
						itemPot.Add(i + carCount);
						break;
				}
			}
		}
	}

	public void GetItem() 
	{		
		GetItemFromPot();
	}

	/// <summary>
	/// The pot must hold at least one entry, because index 0 is read after the shuffle; the buy
	/// button is shown only when it does.
	/// </summary>
	public void GetItemFromPot() 
	{
		//randomize pot
		itemPot.ListShuffle();
		
		int selectedItem = itemPot[0];

		for(int i = 0; i < itemPot.Count; i++) 
		{
			// Removes every copy of the drawn index, so it cannot be drawn again until the pot is
			// rebuilt. The i-- re-checks the slot the next entry shifted into, so adjacent copies
			// are not skipped.
			if(itemPot[i] == selectedItem) 
			{
				itemPot.RemoveAt(i);
				i--;
			}
		}

		// Indices below carCount are cars; the rest are gear at selectedItem - carCount.
		if(selectedItem < carCount) 
		{
			Debug.Log(selectedItem + " - " + Singleton<ItemManager>.Instance.carName[selectedItem]);
			
			lastItemType = ItemType.Car;
			lastItemWon = selectedItem;

			Singleton<ItemManager>.Instance.AddCar(selectedItem);

			carTaken[selectedItem] = true;

			wonItemImage.sprite = Singleton<ItemManager>.Instance.carSprite[selectedItem];

			wonItemNameTxt.text = Singleton<ItemManager>.Instance.carName[selectedItem].ToUpper();
			wonItemDescriptionTxt.text = ScriptLocalization.Get("Cars/" + Singleton<ItemManager>.Instance.carTagline[selectedItem]).ToUpper();
            // The category reel rests at 0 degrees for a car and at 90 for gear.
            categorySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

            // Rarity reel angles around X: common 270, uncommon 90, rare 0, mysterious 180. The
            // background colour is picked by the rarity's enum value.
            switch (Singleton<ItemManager>.Instance.carRarity[selectedItem])
            {
                case ItemManager.Rarity.Common:
                    newBgColor = Singleton<GameManager>.Instance.carsBgColors[(int)ItemManager.Rarity.Common];
                    raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(270,0,0));
                    break;
                case ItemManager.Rarity.Uncommon:
                    newBgColor = Singleton<GameManager>.Instance.carsBgColors[(int)ItemManager.Rarity.Uncommon];
                    raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
                    break;
                case ItemManager.Rarity.Rare:
                    newBgColor = Singleton<GameManager>.Instance.carsBgColors[(int)ItemManager.Rarity.Rare];
                    raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    break;
                case ItemManager.Rarity.Mysterious:
                    newBgColor = Singleton<GameManager>.Instance.carsBgColors[(int)ItemManager.Rarity.Mysterious];
                    raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    break;
            }
		}
		else 
		{
			lastItemType = ItemType.Gear;
			lastItemWon = selectedItem;

			Singleton<ItemManager>.Instance.AddGear(selectedItem - carCount);

			gearTaken[selectedItem - carCount] = true;

			wonItemImage.sprite = Singleton<ItemManager>.Instance.gearSprite[selectedItem - carCount];

			wonItemNameTxt.text = Singleton<ItemManager>.Instance.gearName[selectedItem - carCount].ToUpper();
			wonItemDescriptionTxt.text = ScriptLocalization.Get("Gears/" + Singleton<ItemManager>.Instance.gearTagline[selectedItem - carCount]).ToUpper();
	        categorySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));

		    // Same rarity angles as for cars, but the colours come from gearsBgColors.
		    switch (Singleton<ItemManager>.Instance.gearRarity[selectedItem - carCount])
		    {
		        case ItemManager.Rarity.Common:
		            newBgColor = Singleton<GameManager>.Instance.gearsBgColors[(int)ItemManager.Rarity.Common];
		            raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(270, 0, 0));
		            break;
		        case ItemManager.Rarity.Uncommon:
		            newBgColor = Singleton<GameManager>.Instance.gearsBgColors[(int)ItemManager.Rarity.Uncommon];
		            raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
		            break;
		        case ItemManager.Rarity.Rare:
		            newBgColor = Singleton<GameManager>.Instance.gearsBgColors[(int)ItemManager.Rarity.Rare];
		            raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		            break;
		        case ItemManager.Rarity.Mysterious:
		            newBgColor = Singleton<GameManager>.Instance.gearsBgColors[(int)ItemManager.Rarity.Mysterious];
		            raritySlotTransform.transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
		            break;
		    }
		}

        // Reset clears the previous reveal but leaves the reels alone, so the rotations set above
        // survive.
        Reset();
		buyButtonObj.SetActive(false);
		backButton.interactable = false;

		Singleton<GameManager>.Instance.playerCash -= 100;

		cashTxt.text = Singleton<GameManager>.Instance.playerCash.ToString();
		
		// Must come after the branch above, which sets lastItemType and lastItemWon.
		SetupNewItem();

		// Old reel tweens are killed first, because From() below treats the rotation set above as
		// the end value.
		raritySlotTransform.DOKill();
		categorySlotTransform.DOKill();

		audioSource.volume = 0.25f;
		audioSource.Play();

		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotStart);
		Sequence seq = DOTween.Sequence();
		// With From() and LocalAxisAdd, each reel starts 5000 degrees away around X and eases back
		// onto the chosen face. The category reel stops at 5 seconds and the rarity reel at 6.5.
		seq.Insert(0f,raritySlotTransform.DOLocalRotate(Vector3.right * 5000f, 6.5f,RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).From());
		seq.Insert(0f,categorySlotTransform.DOLocalRotate(Vector3.right * 5000f, 5f,RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).From());
		
		// The looping audio stops when the first reel stops. At 6.5 seconds the mouth opens,
		// flames start and the gift drops; at 7.5 it slides forward.
		seq.InsertCallback(5f, ()=> 
		{ 
			audioSource.Stop();
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotReelStop);
		});

		seq.InsertCallback(6.5f, ()=> 
		{ 
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotReelStop);
		});
		

		seq.Insert(6.5f,mouthTransform.DOLocalMove(mouthOpen,1f,false).SetEase(Ease.OutBounce));
		seq.Insert(6.5f,giftTransform.DOLocalMove(giftHiddenDown,1f,false).SetEase(Ease.OutQuad));
		seq.Insert(7.5f,giftTransform.DOLocalMove(giftVisible,0.5f,false).SetEase(Ease.OutQuad));

		seq.InsertCallback(6.5f, ()=> 
		{
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotSkullFlame);
			mouthFlames.SetActive(true);
		});
		
		seq.InsertCallback(8.4f, ()=> 
		{
			// Reparenting at 8.4 lifts the gift out of the machine just before the 8.5-second
			// tweens, so giftOnscreen and giftEndSize apply in this screen's local space.
			// Assigning parent keeps the world position, so the gift does not jump.
			giftTransform.parent = this.transform;
		});


		seq.Insert(8.5f,giftTransform.DOLocalMove(giftOnscreen,0.5f,false).SetEase(Ease.OutCirc));
		seq.Insert(8.5f,giftTransform.DOScale(giftEndSize,0.5f).SetEase(Ease.OutCirc));
		seq.InsertCallback(8.5f, ()=> 
		{
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotPresentZoomIn);
		});
		
		// Runs at 9.5 seconds, after the 0.5-second zoom has finished at 9.0.
		seq.InsertCallback(9.5f,()=> 
		{
			Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SlotPresentExplosion, 0.5f, Vector3.zero, true, false);
			EndAnimation();
		});	
	}

	public void ReturnToMenu() 
	{
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Result);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click);
	}

	public void StartGameWithWonVehicle() 
	{
		// ExitScreen runs one second after the switch to Reload, since LeaveScreen does not call
		// it for that target.
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Reload);

		Utils.CallDelayCoroutine(()=>	{	ExitScreen();	}, 1f);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.ItemSelect);
	}

	private void SetupNewItem() 
	{
		switch(lastItemType) 
		{
			case ItemType.Car: 
				// Cars start at combined index 0, so ActiveCar stores the index directly;
				// ActiveGear subtracts carCount.
				PlayerPrefs.SetInt("ActiveCar",lastItemWon); 
				break;
			case ItemType.Gear:
				PlayerPrefs.SetInt("ActiveGear",lastItemWon - carCount);
				break;
		}
	}
	
	public void SwitchFontMaterial() 
	{
		// Chinese and Japanese share one material, Russian has its own, and every other code gets
		// the European one. Setting sharedMaterial swaps the renderer's material reference without
		// creating an instance.
		switch(LocalizationManager.CurrentLanguageCode) 
		{
			case "zh":
			case "ja":
				for(int i = 0; i < textMeshMaterial.Length; i++)
					textMeshMaterial[i].sharedMaterial = chineseFontMaterial;
				break;
			case "ru":
				for(int i = 0; i < textMeshMaterial.Length; i++)
					textMeshMaterial[i].sharedMaterial = russianFontMaterial;
				break;
			default:
				for(int i = 0; i < textMeshMaterial.Length; i++)
					textMeshMaterial[i].sharedMaterial = europeanFontMaterial;
				break;
		}
	}
	#endregion
}
