/*
 * Popup that sells the Unlock1 product and shows its price in the button text, hiding the
 * level-select MenuGUI while open. Tapping buy subscribes three purchase events, shows a loading
 * wheel, then starts the purchase. Whichever of done, cancelled or failed fires removes all three
 * handlers and the wheel; a failure also opens the server fail popup.
 */
using UnityEngine;

public class BuyPopup : PopupBase
{
    public TextMesh buttonText;
	public TextMesh title;

    private PopupBase _loadingPopup;

    private MainMenuLevelItem _levelItem;
    
    //prop
    public MainMenuLevelItem levelItem { get {return _levelItem; } set { _levelItem = value;} }
    
	//init
	public override void BuildGUI()
    {
		if (!SingleScript<MenuGUI>.isNull)
		{
			SingleScript<MenuGUI>.instance.Hide();
		}
		RefreshTexta();
    }

    public void RefreshTexta()
    {
        // Until the store has sent its product list, the price reads ???. The localized string
        // carries a * where the price goes.
        string _price = PurchaseManager.isProductListReceived ? PurchaseManager.purchaseItems["Unlock1"].formattedPrice : "???";
        
        buttonText.text = LocaleManager.GetText("CurrentWorldUnlockMoney").Replace("*", _price);
		title.text = LocaleManager.GetText("more.levels.incoming");
    }

    protected override void CloseGUI()
    {
		if (!SingleScript<MenuGUI>.isNull)
		{
			SingleScript<MenuGUI>.instance.Show();
		}
    }
    //messege
	private void OnDonate()
	{
        // Handlers are added before MakePurchase, so a result raised during that call is still
        // caught.
        SubscribePurchasesEvents();

        PurchaseManager.MakePurchase("Unlock1", 1);
    }

    private void OnClose()
    {
        NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
    }
    void PurchaseDone_Handler(string obj)
    {
        UnsubscribePurchaseEvents();
    }

    void PurchaseNotDone_Handler()
    {
        UnsubscribePurchaseEvents();

        NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
    }

    void PurchaseCansel_Handler()
    {
        UnsubscribePurchaseEvents();
    }

    private void SubscribePurchasesEvents()
    {
        PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;

        _loadingPopup = NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
    }

    private void UnsubscribePurchaseEvents()
    {
        PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;

        // The wheel is hidden once, and the field is cleared so a later call skips it.
        if (_loadingPopup != null)
        {
            NonScriptableSingleton<PopupManager>.instance.HidePopup(_loadingPopup);
            _loadingPopup = null;
        }
    }
}
