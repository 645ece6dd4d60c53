/*
 * Runs the battery in-app purchase screen and then sends the player back to the revive menu.
 * ClickOnBuy sets _purchaseInProgress and starts the PurchaseBatteries coroutine. That coroutine
 * asks InAppManager for the purchase and waits frame by frame until InAppManager reports none
 * running. It then shows the revive menu and clears the flag. While the flag is set, the close
 * button does nothing and a second buy press is ignored.
 */
using System.Collections;
using GameFramework;
using UnityEngine;

public class BuyBatteriesMenu : Menu
{
    /// <summary>
    /// Guards CloseAndExit so that closeReviveMenu on GameManager is called at most once per
    /// instance.
    /// </summary>
    private bool _closed;

    public static BuyBatteriesMenu Instance;
    public GameObject DefaultSelection;
    /// <summary>
    /// Stays set from ClickOnBuy until one frame after the coroutine returns to the revive menu.
    /// </summary>
    private bool _purchaseInProgress;

    public void Awake()
    {
        Instance = this;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        MenuManager.Instance.ChangeSelection(DefaultSelection);
    }

    protected override bool OnBackPressed()
    {
        Instance.ClickOnClose();
        // Returns false while a purchase is running, which is the case where ClickOnClose ignored
        // the press.
        return !_purchaseInProgress;
    }

    public void ClickOnBuy()
    {
        if (_purchaseInProgress)
        {
            return;
        }

        _purchaseInProgress = true;
        // The coroutine is started by its name as a string, so renaming PurchaseBatteries breaks
        // this call without a compile error.
        StartCoroutine("PurchaseBatteries");
    }

    public void ClickOnClose()
    {
        if (_purchaseInProgress)
        {
            return;
        }

        SoundManager.PlaySound("Window_Close");
        CloseAndReturnToRevive();
    }

    private void CloseAndExit()
    {
        if (_closed)
        {
            return;
        }
        
        _closed = true;
        GameManager.Instance.closeReviveMenu();
    }

    private void CloseAndReturnToRevive()
    {
        MenuManager.Instance.ShowReviveMenu();
    }

    private IEnumerator PurchaseBatteries()
    {
        InAppManager.Instance.Purchase("com.elnodor.dashmasters.batteries");
        // Counts purchase attempts in PlayerPrefs; a missing key reads as 0, so the first attempt
        // stores 1, and the count rises before the outcome is known.
        PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter", 0) + 1);
        while (InAppManager.Instance.IsPurchaseInProgress())
        {
            yield return null;
        }

        CloseAndReturnToRevive();
        yield return null;
        // The flag is cleared one frame after the revive menu is shown, so a buy or close press in
        // that frame is still ignored.
        _purchaseInProgress = false;
    }
}
