/*
 * Keeps a persisted coin balance and the counters that shape a random coin reward, and saves each
 * of them to PlayerPrefs whenever it is assigned. Awake reloads the saved values, and Start then
 * counts one more session. Setting the session count can grant coins, and it also winds down the
 * halved-odds counter. A saved binary timestamp measures the time since SetDate last ran.
 */
using UnityEngine;
using System;

public class GiftManager : Singleton<GiftManager>
{
	private int _coinsQueue;
	public int coinsQueue
	{
		get
		{
			return _coinsQueue;
		}

		set
		{
			this._coinsQueue = value;

			PlayerPrefs.SetInt("CoinsQueue", _coinsQueue);
		}
	}

	private int _playerSessions;
	public int playerSessions
	{
		get
		{
			return _playerSessions;
		}

		set
		{
			this._playerSessions = value;

			// Sessions 3 and 5 each make one roll for 20 coins. This setter does not save the
			// count; GameHasBeenOpened does that.
			if (_playerSessions == 3)
			{
				AddCoins(50, 20);
			}

			if (_playerSessions == 5)
			{
				AddCoins(50, 20);
			}

			// The roll above still uses the halved odds, so a counter of 1 halves one more roll
			// before it reaches 0.
			if (halvePercentualsCounter > 0)
			{
				halvePercentualsCounter -= 1;
			}
		}
	}

	private int _halvePercentualsCounter;
	public int halvePercentualsCounter
	{
		get
		{
			return _halvePercentualsCounter;
		}

		set
		{
			this._halvePercentualsCounter = value;

			PlayerPrefs.SetInt("HalvePercentualCounter", _halvePercentualsCounter);
		}
	}


	private int _interstitialCounter;
	public int interstitialCounter
	{
		get
		{
			return _interstitialCounter;
		}

		set
		{
			this._interstitialCounter = value;

			PlayerPrefs.SetInt("InterstitialCounter", _interstitialCounter);
		}
	}

	private int randomNum;
	private int maximumNum;

	private DateTime currentDate;
	private DateTime oldDate;


	protected void Awake()
	{
		_instance = this;

		// Going through the setters writes the loaded values straight back. The halve counter has
		// to be loaded before Start sets playerSessions so that its decrement applies to the saved
		// value.
		halvePercentualsCounter = PlayerPrefs.GetInt("HalvePercentualCounter", 0);
		coinsQueue = PlayerPrefs.GetInt("CoinsQueue", 0);
		interstitialCounter = PlayerPrefs.GetInt("InterstitialCounter", 0);
	}

	void Start()
	{
		// This makes sure a timestamp exists before GameHasBeenOpened parses it with
		// Convert.ToInt64.
		if (!PlayerPrefs.HasKey("sysString"))
		{
			SetDate();
		}
		GameHasBeenOpened();
	}

	public bool AddCoins(int percentage, int coinsAmount)
	{
		if (halvePercentualsCounter <= 0)
		{
			maximumNum = 101;
		}
		else
		{
			maximumNum = 201;
		}


		Debug.Log("Tiro il dado da "+maximumNum);
		// The integer Range excludes maximumNum, so the roll is 1..100, or 1..200 while the odds
		// are halved.
		randomNum = UnityEngine.Random.Range(1, maximumNum);
		Debug.Log("È uscito: " + randomNum);
		// Only a roll below percentage wins. With 50 and a 1..100 roll, rolls 1..49 win, which
		// gives 49%. Halved, it is 49 in 200.
		if (percentage <= randomNum)
		{
			Debug.Log("Ti è andata male");
			Debug.Log("Totale cash: " + coinsQueue);
			return false;
		}
		else
		{
			Debug.Log("Ti è andata bene");

			coinsQueue = coinsQueue + coinsAmount;

			Debug.Log("+" + coinsAmount + " Totale cash: " + coinsQueue);

			return true;
		}

	}

	public void ResetUnlockConditions()
	{
	}

	public void HalvePercentuals()
	{
		// This halves the odds for the next five session increments.
		halvePercentualsCounter = 5;
	}

	void GameHasBeenOpened()
	{
		currentDate = UnbiasedTime.Instance.Now();

		string lastSysString = PlayerPrefs.GetString("sysString");
		long binary = Convert.ToInt64(lastSysString);
		DateTime lastDate = DateTime.FromBinary(binary);

		// Every opening is a session; the count is kept across openings.
		playerSessions = PlayerPrefs.GetInt("PlayerSessions", 0) + 1;
		PlayerPrefs.SetInt("PlayerSessions", playerSessions);
	}

	public TimeSpan GetTimeDifference()
	{
		currentDate = UnbiasedTime.Instance.Now();

		string lastSysString = PlayerPrefs.GetString("sysString");
		long binary = Convert.ToInt64(lastSysString);
		DateTime lastDate = DateTime.FromBinary(binary);

		// Returns the time elapsed since SetDate last stored a timestamp.
		return currentDate.Subtract(lastDate);
	}

	public void SetDate()
	{
		PlayerPrefs.SetString("sysString", UnbiasedTime.Instance.Now().ToBinary().ToString());
	}

}
