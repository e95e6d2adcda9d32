/*
 * Wraps BillingService for prices and purchases and passes the results on as static events.
 * purchaseItems is built on first use from the prices SaveManager kept, and ProductsLoadedHandler
 * overwrites entries and saves each new price. MakePurchase stores the id and the amount for the
 * handlers. These log to AnalyticsManager, pass a completed purchase to PurchaseProcessor, then
 * raise the matching event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store: product prices and purchases through the billing service. purchaseItems holds a
/// product once the store has priced it, now or in an earlier run (the price last saved).
/// </summary>
public static class PurchaseManager
{
    /// <summary>
    /// The products by id; one that the store has never priced reads as null.
    /// </summary>
    public class PurchaseItems : Dictionary<string, PurchaseItem>
    {
        /// <summary>
        /// This indexer hides Dictionary's only where the static type is PurchaseItems; through a
        /// Dictionary reference, a missing id still throws KeyNotFoundException.
        /// </summary>
        public new PurchaseItem this[string id]
        {
            get { PurchaseItem item; TryGetValue(id, out item); return item; }
            set { base[id] = value; }
        }
    }

    static readonly string[] PRODUCT_IDS = { "Unlock1", "FFEnergyPack1", "FFEnergyPack2", "FFEnergyPack3", "FFEnergyPack4" };

    public static event Action<string> PurchchaseDone_Event;
    public static event Action PurchaseCancelled_Event;
    public static event Action PurchaseFailed_Event;
    public static event Action ProductsLoaded_Event;
    public static event Action ProductsLoadFailed_Event;

    static PurchaseItems _purchaseItems;
    static bool _isProductListReceived;
    static string _purchaseId;
    /// <summary>
    /// The id and amount last only until the next purchase: a second MakePurchase before the first
    /// completes overwrites them, and the done handler grants the newer amount.
    /// </summary>
    static int _purchaseAmount;

    public static bool isProductListReceived { get { return _isProductListReceived; } }

    public static PurchaseItems purchaseItems {
        get {
            if (_purchaseItems == null)
            {
                _purchaseItems = new PurchaseItems();
                foreach (string id in PRODUCT_IDS)
                    if (SaveManager.GetPrice(id) != "")
                        _purchaseItems[id] = CreateItem(id, SaveManager.GetPrice(id));
            }
            return _purchaseItems;
        }
    }

    public static void LoadProducts()
    {
        BillingService.RequestProducts(PRODUCT_IDS, ProductsLoadedHandler, ProductsLoadFailedHandler);
    }

    public static void MakePurchase(string id, int amount)
    {
        _purchaseId = id;
        _purchaseAmount = amount;
        AnalyticsManager.LogPurchaseTrying(id, Application.loadedLevelName);
        BillingService.Purchase(id, PurchaseDoneHandler, PurchaseCancelledHandler, PurchaseFailedHandler);
    }

    static PurchaseItem CreateItem(string id, string price)
    {
        // Only Unlock1 is non-consumable; every pack is consumable.
        return new PurchaseItem { id = id, consumable = id != "Unlock1", formattedPrice = price };
    }

    static void ProductsLoadedHandler(Dictionary<string, string> prices)
    {
        foreach (KeyValuePair<string, string> p in prices)
        {
            // Going through purchaseItems loads the saved prices first, then replaces them. Ids
            // that the store returns outside PRODUCT_IDS are added too.
            purchaseItems[p.Key] = CreateItem(p.Key, p.Value);
            SaveManager.SavePrice(p.Key, p.Value);
        }
        // The flag is set only on a successful load; a failed load leaves it unchanged.
        _isProductListReceived = true;
        // The event is null when nothing has subscribed, hence the check.
        if (ProductsLoaded_Event != null)
            ProductsLoaded_Event();
    }

    static void ProductsLoadFailedHandler(string error)
    {
        Debug.Log("Products load failed: " + error);
        if (ProductsLoadFailed_Event != null)
            ProductsLoadFailed_Event();
    }

    /// <summary>
    /// The purchase is given before the listeners hear of it.
    /// </summary>
    static void PurchaseDoneHandler(string id)
    {
        AnalyticsManager.LogPurchaseSuccessful(id);
        PurchaseProcessor.Process(id, _purchaseAmount);
        if (PurchchaseDone_Event != null)
            PurchchaseDone_Event(id);
    }

    static void PurchaseCancelledHandler()
    {
        // The cancellation is logged under the id stored by the last MakePurchase.
        AnalyticsManager.LogPurchaseCancelled(_purchaseId);
        if (PurchaseCancelled_Event != null)
            PurchaseCancelled_Event();
    }

    static void PurchaseFailedHandler(string error)
    {
        AnalyticsManager.LogPurchaseFailed(error);
        if (PurchaseFailed_Event != null)
            PurchaseFailed_Event();
    }
}
