/*
 * Shop popup for four energy packs, FFEnergyPack1 to FFEnergyPack4, matched by index to the prices
 * and loadingWheels arrays. BuildGUI attaches the product-load handlers and requests the products;
 * whichever load handler runs first detaches both handlers and fills in the prices. Each product
 * button attaches the purchase handlers and shows a loading-wheel popup. Any purchase outcome
 * detaches those handlers and hides the wheel, and CloseGUI does the same in case no result
 * arrived.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireflyPopup : PopupBase
{
	public TextMesh[] prices;

	public GameObject[] loadingWheels;

	private PopupBase _loadingPopup;

	public override void BuildGUI()
	{
		// The handlers are attached before LoadProducts, so a result raised during that call still
		// reaches this popup.
		PurchaseManager.ProductsLoaded_Event += ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event += ProductsLoadFailed_Handler;
		PurchaseManager.LoadProducts();
		// The loop expects both prices and loadingWheels to hold at least four entries.
		for (int i = 0; i < 4; i++)
		{
			prices[i].text = string.Empty;
			loadingWheels[i].SetActive(true);
		}
		string lvl_name;
		if (Application.loadedLevelName == "GameScene")
		{
			// Key and Value are zero-based, so world 0, level 2 is passed as 1 and 3.
			lvl_name = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);
		}
		else
		{
			lvl_name = Application.loadedLevelName;
		}
		Dictionary<string, string> analyticsArgs = new Dictionary<string, string>();
		analyticsArgs.Add("PLACE:", lvl_name);
		AnalyticsManager.LogEventWithArgs("Go to Shop", analyticsArgs, false);
	}

	protected override void CloseGUI()
	{
		// Removing a handler that is not attached has no effect, so these lines also work after a
		// load handler has already detached itself.
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;
		UnsubscribePurchaseEvents();
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	private void OnProduct1()
	{
		// Subscribing happens before MakePurchase so that the outcome events are caught.
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack1", 1);
	}

	private void OnProduct2()
	{
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack2", 1);
	}

	private void OnProduct3()
	{
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack3", 1);
	}

	private void OnProduct4()
	{
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack4", 1);
	}

	private void SubscribePurchasesEvents()
	{
		PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;
		_loadingPopup = NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LOADING_WHEEL, true);
	}

	private void UnsubscribePurchaseEvents()
	{
		PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;
		// The wheel is hidden once and its reference cleared, so a later call, such as from
		// CloseGUI after a finished purchase, skips this step.
		if (_loadingPopup != null)
		{
			NonScriptableSingleton<PopupManager>.instance.HidePopup(_loadingPopup, true);
			_loadingPopup = null;
		}
	}

	private void PurchaseCansel_Handler()
	{
		UnsubscribePurchaseEvents();
	}

	private void PurchaseNotDone_Handler()
	{
		UnsubscribePurchaseEvents();
		// A failed purchase shows the service failure popup; a cancelled purchase shows nothing.
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV, true);
	}

	private void PurchaseDone_Handler(string obj)
	{
		UnsubscribePurchaseEvents();
	}

	private void ProductsLoaded_Handler()
	{
		Debug.Log("ProductsLoaded_Handler");
		// Both load events are detached, so only the first result updates the prices.
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;
		for (int i = 0; i < 4; i++)
		{
			PurchaseItem purchaseItem = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
			// An item that is null shows "#ERROR#" instead of a price.
			prices[i].text = ((purchaseItem == null) ? "#ERROR#" : purchaseItem.formattedPrice);
			if (purchaseItem != null)
			{
				Debug.Log("item formatted price is " + purchaseItem.formattedPrice);
			}
			loadingWheels[i].SetActive(false);
		}
	}

	private void ProductsLoadFailed_Handler()
	{
		Debug.Log("ProductsLoadFailed_Handler");
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;
		for (int i = 0; i < 4; i++)
		{
			PurchaseItem purchaseItem = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
			prices[i].text = ((purchaseItem == null) ? "#ERROR#" : purchaseItem.formattedPrice);
			if (purchaseItem != null)
			{
				Debug.Log("item formatted price is " + purchaseItem.formattedPrice);
			}
			// The text is always either a price or "#ERROR#", so the wheel stays visible only when
			// the formatted price itself is empty.
			if (prices[i].text != string.Empty)
			{
				loadingWheels[i].SetActive(false);
			}
		}
		// After the prices it does have are shown, the service failure popup is raised.
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV, true);
	}
}
