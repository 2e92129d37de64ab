/*
 * Pickup that adds GameParams.coinsEarnedForBarrel plus GameManager's plusCashForBarrel to both
 * the player's cash and UnlockableManager's oil tally. It then raises CashObtained, also raises
 * GiftCashObtained when PhysicalCash is set, and hides itself. Restore reactivates it.
 */
using System;
using UnityEngine;

public class Cash : InteractiveObject
{
    public bool PhysicalCash;
    public static event System.Action CashObtained;
    public static event System.Action GiftCashObtained;

    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        GetCash(GameManager.Instance.plusCashForBarrel);
    }

    void GetCash(int plusCash)
    {
        GameManager.Instance.playerCash += GameParams.coinsEarnedForBarrel + plusCash;
        UnlockableManager.Instance.oilCollected += GameParams.coinsEarnedForBarrel + plusCash;

        if (CashObtained != null) CashObtained();

        // GiftCashObtained fires only for pickups marked PhysicalCash.
        if (PhysicalCash && GiftCashObtained != null) GiftCashObtained();

        gameObject.SetActive(false);
    }

    public override void Restore()
    {
        base.Restore();
        gameObject.SetActive(true);
    }
}
