// Stand-in for the billing service. Products come from the InAppPurchase design table; the store is
// never reached, so no prices arrive, and every purchase and every restore ends unpaid and grants
// nothing. Only a test's own call to MarkPaid marks a product paid, which grants what its row gives.
using System.Collections.Generic;
using UnityEngine;

public class InAppManager
{
    public class IAPProductInfo
    {
        public string productId;
        public string price;
    }

    static InAppManager _instance;
    bool _requestInProgress;
    bool _purchaseInProgress;
    bool _restoreInProgress;

    static InAppManager()
    {
        Engine.WorldReset += () => _instance = null;
    }

    public static InAppManager Instance
    {
        get { return _instance ?? (_instance = new InAppManager()); }
    }

    static List<DesignData.InAppPurchase> Rows
    {
        get
        {
            var table = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.InAppPurchase>();
            var rows = new List<DesignData.InAppPurchase>();
            for (int i = 0; i < table.GetLineCount(); i++) rows.Add(table.Get(i));
            return rows;
        }
    }

    public DesignData.InAppPurchase GetInAppById(string productId)
    {
        return Rows.Find(r => r.PurchaseID == productId);
    }

    /// <summary>Prices come only from the store, which does not answer here.</summary>
    public bool HasProductInfo() { return false; }

    public bool IsProductInfoRequestInProgress() { return _requestInProgress; }

    public void RequestProductsData()
    {
        _requestInProgress = true;
        Debug.Log("[billing] product data requested");
        Engine.Schedule(0f, false, () =>
        {
            _requestInProgress = false;
            Debug.Log("[billing] store unreachable: no product data");
        });
    }

    public List<IAPProductInfo> GetProductsInfo()
    {
        return Rows.ConvertAll(r => new IAPProductInfo { productId = r.PurchaseID });
    }

    public bool IsPurchaseInProgress() { return _purchaseInProgress; }

    public void Purchase(string productId)
    {
        _purchaseInProgress = true;
        Debug.Log("[billing] purchase " + productId + " started");
        Engine.Schedule(0f, false, () =>
        {
            _purchaseInProgress = false;
            Debug.Log("[billing] purchase " + productId + " ended unpaid");
        });
    }

    public bool IsRestoreInProgress() { return _restoreInProgress; }

    public void RestorePurchases()
    {
        _restoreInProgress = true;
        Debug.Log("[billing] restore started");
        Engine.Schedule(0f, false, () =>
        {
            _restoreInProgress = false;
            Debug.Log("[billing] restore ended: nothing to restore");
        });
    }

    public bool IsCoinsMultiplifierPurchased()
    {
        return StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().IsCoinMultiplierEnabled;
    }

    /// <summary>For tests only: the store reports the product paid, and its row is granted.</summary>
    public void MarkPaid(string productId)
    {
        var row = GetInAppById(productId);
        if (row == null) return;
        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        if (productId.EndsWith(".2x_coins")) gameState.IsCoinMultiplierEnabled = true;
        gameState.Coins += row.Coins;
        gameState.Battery += row.Batteries;
        StoreDataSingleton.GetInstance().StoreDataPool.Dump();
        Debug.Log("[billing] " + productId + " paid");
    }
}
