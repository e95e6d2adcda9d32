using System;
using System.Collections.Generic;

public static class PurchaseManager
{
    public static event Action<string> PurchchaseDone_Event;
    public static event Action PurchaseCancelled_Event;
    public static event Action PurchaseFailed_Event;
    public static event Action ProductsLoaded_Event;
    public static event Action ProductsLoadFailed_Event;

    public static bool isProductListReceived { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }
    public static Dictionary<string, PurchaseItem> purchaseItems { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }

    public static void LoadProducts()
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }

    public static void MakePurchase(string id, int amount)
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }
}
