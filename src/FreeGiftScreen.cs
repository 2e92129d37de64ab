/*
 * Adds a queued free cash gift to the player's balance and animates it. EnterScreen commits the
 * gift to GameManager and clears the GiftManager queue straight away, so the balance is final
 * before anything is shown. OilDropAnimation only counts the shown number up from the old balance
 * while drops fall, then enables the return button.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class FreeGiftScreen : GameScreen {
	
	#region PROPERTIES
	private float shownCash;

	private int giftedCash;
	private int playerCash;

	public Transform freeGiftPanel;
	public GameObject oilDrop;
	public Button returnButton;
	public Text cashTxt;

	public AudioSource oilTankPointsSfx;
	public AudioSource oilTankCompleteSfx;
	#endregion

	#region OVERRIDE FUNCTIONS
	public override void EnterScreen() 
	{
		screenType = GameScreens.FreeGift;

		giftedCash = Singleton<GiftManager>.Instance.coinsQueue;
		playerCash = Singleton<GameManager>.Instance.playerCash;

		// Captured before the addition below, so the count-up starts from the old balance.
		cashTxt.text = playerCash.ToString();

		Singleton<GameManager>.Instance.playerCash += giftedCash;
		Singleton<GameManager>.Instance.lastCashEarned = giftedCash;
		Singleton<GiftManager>.Instance.coinsQueue = 0;
		Singleton<GiftManager>.Instance.SetDate();

		// Stays disabled until OilDropAnimation ends, so the player cannot leave mid-count.
		returnButton.interactable = false;

		Utils.CallDelayCoroutine(() => 
		{ 
			StartCoroutine("OilDropAnimation");
		}, 0.5f);
	}

	public override void LeaveScreen(GameScreens newOne) 
	{
		ScreenTransition();

		ExitScreen();
	}
	#endregion
	
	#region PRIVATE FUNCTIONS
	private IEnumerator OilDropAnimation() 
	{
		shownCash = playerCash;
		// The tween runs 1.4 seconds and the loop below runs 20 × 0.1 = 2 seconds, so the tween
		// finishes first. OnComplete writes the exact total in case rounding left the text short.
		DOTween.To(x=> shownCash = x, playerCash, playerCash + giftedCash, 1.4f).
			OnComplete(()=> 
			{
				cashTxt.text = (playerCash + giftedCash).ToString();
			});

		oilTankPointsSfx.Play();

		for(int i = 0; i < 20; i++) 
		{
			float fallTime = Random.Range(0.1f,0.3f);
			float xPos = Random.Range(-20f,-30f);

			cashTxt.text = Mathf.RoundToInt(shownCash).ToString();

			GameObject drop = Instantiate(oilDrop, Vector3.zero, Quaternion.identity);
			
			drop.GetComponent<RectTransform>().SetParent(freeGiftPanel, false);
			drop.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 55f);

			drop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(xPos, -160f), fallTime);

			// Each drop lives about 0.1 seconds, so most are destroyed partway through their
			// 0.1–0.3 second fall.
			yield return new WaitForSeconds(0.1f);

			Destroy(drop);
		}

		oilTankPointsSfx.Stop();
		oilTankCompleteSfx.Play();

		returnButton.interactable = true;
	}

	public void GoBack() 
	{
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Result);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click);
	}
	#endregion
}
