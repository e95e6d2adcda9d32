/*
 * Covers the unlock purchase, the energy shop, the main-menu links and the fail popups against the
 * BillingService fake. BuildShopPopups registers minimal prefabs that the tests show through
 * PopupManager, tap by handler name and check through texts, saved values and NerdFlurry events.
 * Until SetPurchaseResult is called, a purchase ends in the "Google Play is not available." fail
 * popup. Until SetProducts is called, prices are unknown. Store results arrive one
 * EngineHost.Frame() after a tap, so each outcome assertion follows a frame. Offline state and
 * installed packages come from EngineHost fields the tests set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Internal so that other test classes can reuse it. The fail popup's preset "title" text is
    /// what the PAY and BUY types leave in place.
    /// </summary>
    internal static void BuildShopPopups()
    {
        FailPopup fail = Build.Popup<FailPopup>(PopupTypes.FAIL);
        fail.titleText = Build.Text(fail, "title");
        fail.titleText.text = "title";
        Build.Button(fail, "OnOK");
        Build.Popup<LoadingWheelPopup>(PopupTypes.LOADING_WHEEL);

        BuyPopup buy = Build.Popup<BuyPopup>(PopupTypes.UNLOCK);
        buy.buttonText = Build.Text(buy, "buttonText");
        buy.title = Build.Text(buy, "title");
        Build.Button(buy, "OnDonate");

        FireflyPopup shop = Build.Popup<FireflyPopup>(PopupTypes.FIREFLY);
        // Price labels and wheels are indexed like the handlers: index i belongs to
        // OnProduct(i+1).
        shop.prices = Enumerable.Range(1, 4).Select(i => Build.Text(shop, "price" + i)).ToArray();
        shop.loadingWheels = Enumerable.Range(1, 4).Select(i => Build.Child(shop, "wheel" + i)).ToArray();
        foreach (string handler in new[] { "OnProduct1", "OnProduct2", "OnProduct3", "OnProduct4", "OnBack" })
            Build.Button(shop, handler);

        MainMenuPopup menu = Build.Popup<MainMenuPopup>(PopupTypes.MAIN_MENU);
        // Kept as a GameObject so tests can read whether the menu shows the shop entry.
        menu.fireflyButton = Build.Button(menu, "OnFirefly").gameObject;
        menu.counterFF = Build.Text(menu, "counter");
        foreach (string handler in new[] { "OnSettings", "OnGameCenter", "OnElnodor", "OnFacebook", "OnTwitter" })
            Build.Button(menu, handler);
    }

    static string Title(PopupBase failPopup)
    {
        // The cast throws unless the popup is a FailPopup, so calling this also checks the popup's
        // type.
        return ((FailPopup)failPopup).titleText.text;
    }

    [Fact]
    public void UnlockCancelledClosesTheWheelAndDoneUnlocks()
    {
        // Only Unlock1 is priced, and the button text at 201 is built from that price.
        BillingService.SetProducts(new Dictionary<string, string> { { "Unlock1", "$2.99" } });
        Menu.Load("Start");
        EngineHost.RunFor(1f);
        BuildShopPopups();
        Menu.Complete(0, 25);
        Menu.Complete(1, 25);
        PopupManager pm = PopupManager.instance;
        BuyPopup buy = (BuyPopup)pm.ShowPopup(PopupTypes.UNLOCK);
        Assert.Equal("Unlock all worlds for $2.99", buy.buttonText.text);

        // Unpaid, it fails.
        Build.Tap(buy, "OnDonate");
        // The loading wheel appears at once, and the purchase outcome replaces it one frame later.
        Assert.IsType<LoadingWheelPopup>(pm.currentPopup);
        EngineHost.Frame();
        Assert.Equal("Google Play is not available.", Title(pm.currentPopup));
        // The last two events are the attempt followed by the failure, in that order.
        Assert.Equal(new[] { "Try to purchase item from", "Item purchase Failed" }, NerdFlurry.events.Select(e => e.eventId).Skip(NerdFlurry.events.Count - 2));
        Build.Tap(pm.currentPopup, "OnOK");

        // A cancelled purchase returns to the unlock popup with no fail popup and no unlock.
        BillingService.SetPurchaseResult(BillingService.PurchaseResult.Cancel);
        Build.Tap(buy, "OnDonate");
        EngineHost.Frame();
        Assert.Same(buy, pm.currentPopup);
        Assert.False(PlayerProfile.IsWorldAvailable(2));
        Assert.Contains(NerdFlurry.events, e => e.eventId == "Item purchase Cancelled");

        // Success unlocks world 2 but not world 3.
        BillingService.SetPurchaseResult(BillingService.PurchaseResult.Succeed);
        Build.Tap(buy, "OnDonate");
        EngineHost.Frame();
        Assert.Same(buy, pm.currentPopup);
        Assert.True(PlayerProfile.IsWorldAvailable(2));
        Assert.False(PlayerProfile.IsWorldAvailable(3));
        Assert.Contains(NerdFlurry.events, e => e.eventId == "Unlock1 Successful");
        EngineHost.RunFor(1f);
        // After a second, no loading-wheel object remains in the scene.
        Assert.Null(Object.FindObjectOfType<LoadingWheelPopup>());
    }

    [Fact]
    public void ShopLoadsPricesAndABoughtPackAddsEnergyToTheMenuCounter()
    {
        BuildShopPopups();
        // The saved price stands in for pack 3 when the store cannot be reached.
        SaveManager.SavePrice("FFEnergyPack3", "$3.99");
        PopupManager pm = PopupManager.instance;
        MainMenuPopup menu = (MainMenuPopup)pm.ShowPopup(PopupTypes.MAIN_MENU);
        Assert.Equal("0", menu.counterFF.text);
        Assert.False(menu.fireflyButton.activeSelf);
        // The shop button shows only after this progress is saved, and the menu reads it when
        // shown, hence the hide and reshow.
        SaveManager.SaveLevelCompleteness(0, 6, LevelState.COMPLETED);
        pm.HidePopup(menu);
        menu = (MainMenuPopup)pm.ShowPopup(PopupTypes.MAIN_MENU);
        Assert.True(menu.fireflyButton.activeSelf);

        // Unreached, the store leaves errors or the saved prices.
        Build.Tap(menu, "OnFirefly");
        FireflyPopup shop = (FireflyPopup)pm.currentPopup;
        // Wheels stay up while prices load and all drop after one frame, whatever the outcome.
        Assert.All(shop.loadingWheels, w => Assert.True(w.activeSelf));
        EngineHost.Frame();
        // Unknown prices show "#ERROR#", while pack 3 keeps its saved "$3.99".
        Assert.Equal(new[] { "#ERROR#", "#ERROR#", "$3.99", "#ERROR#" }, shop.prices.Select(p => p.text));
        Assert.All(shop.loadingWheels, w => Assert.False(w.activeSelf));
        Assert.Equal("Google Play is not available.", Title(pm.currentPopup));
        // The list is not marked received, so the next opening queries the store again.
        Assert.False(PurchaseManager.isProductListReceived);
        Build.Tap(pm.currentPopup, "OnOK");
        Build.Tap(shop, "OnBack");

        // Once products exist, reopening fills all four labels and also saves the Unlock1 price.
        BillingService.SetProducts(new Dictionary<string, string> {
            {"Unlock1", "$2.99"}, {"FFEnergyPack1", "$0.99"}, {"FFEnergyPack2", "$1.99"}, {"FFEnergyPack3", "$3.99"}, {"FFEnergyPack4", "$7.99"}
        });
        Build.Tap(menu, "OnFirefly");
        shop = (FireflyPopup)pm.currentPopup;
        EngineHost.Frame();
        Assert.Equal(new[] { "$0.99", "$1.99", "$3.99", "$7.99" }, shop.prices.Select(p => p.text));
        Assert.Equal("$2.99", SaveManager.GetPrice("Unlock1"));

        Build.Tap(shop, "OnProduct2");
        EngineHost.Frame();
        // Without a purchase result set, buying fails and energy stays 0.
        Assert.Equal("Google Play is not available.", Title(pm.currentPopup));
        Build.Tap(pm.currentPopup, "OnOK");
        Assert.Equal(0, FireflyManager.instance.energy);

        // Two successful buys of pack 2 give a bought count of 2, and the already open menu's
        // counter updates to "50".
        BillingService.SetPurchaseResult(BillingService.PurchaseResult.Succeed);
        Build.Tap(shop, "OnProduct2");
        EngineHost.Frame();
        Build.Tap(shop, "OnProduct2");
        EngineHost.Frame();
        Assert.Same(shop, pm.currentPopup);
        Assert.Equal((2, "50"), (SaveManager.GetBoughtFlies("FFEnergyPack2"), menu.counterFF.text));
    }

    [Fact]
    public void MainMenuButtonsOpenTheirPopupsAndPagesOrFailOffline()
    {
        BuildShopPopups();
        Build.Popup<PopupBase>(PopupTypes.SETTINGS);
        Build.Popup<PopupBase>(PopupTypes.ACHIEVMENTS);
        PopupManager pm = PopupManager.instance;
        PopupBase menu = pm.ShowPopup(PopupTypes.MAIN_MENU);

        Build.Tap(menu, "OnSettings");
        // Unity names instantiated prefabs "<name>(Clone)", which identifies which bare popup
        // opened.
        Assert.Equal("SETTINGS(Clone)", pm.currentPopup.name);
        pm.HideCurrentPopup();
        Build.Tap(menu, "OnGameCenter");
        Assert.Equal("ACHIEVMENTS(Clone)", pm.currentPopup.name);
        pm.HideCurrentPopup();

        // Without the apps installed, the Facebook and Twitter buttons open web pages. After the
        // packages are added, they open app links. openedUrls keeps tap order.
        Build.Tap(menu, "OnElnodor");
        Build.Tap(menu, "OnFacebook");
        Build.Tap(menu, "OnTwitter");
        EngineHost.installedPackages.Add("com.facebook.katana");
        EngineHost.installedPackages.Add("com.twitter.android");
        Build.Tap(menu, "OnFacebook");
        Build.Tap(menu, "OnTwitter");
        Assert.Equal(new[] { GlobalConfig.ELNODOR_URL, "https://www.facebook.com/examplestudio", "https://mobile.twitter.com/ExampleStudio",
            "fb://page/YOUR_FACEBOOK_PAGE_ID", "twitter://user?screen_name=ExampleStudio" }, EngineHost.openedUrls);

        // Offline, each button shows its fail popup instead, and no further URL is opened.
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Build.Tap(menu, "OnElnodor");
        Assert.Equal("No internet connection.", Title(pm.currentPopup));
        pm.HideCurrentPopup();
        Build.Tap(menu, "OnFacebook");
        Assert.Equal("Facebook is not available.", Title(pm.currentPopup));
        pm.HideCurrentPopup();
        Build.Tap(menu, "OnTwitter");
        Assert.Equal("Twitter is not available.", Title(pm.currentPopup));
        Assert.Equal(5, EngineHost.openedUrls.Count);
    }

    [Fact]
    public void FailPopupTitlesAndTheWheelHideTheGuiOnlyAsFirstPopup()
    {
        BuildShopPopups();
        PopupManager pm = PopupManager.instance;
        var titles = new Dictionary<FailPopupTypes, string> {
            {FailPopupTypes.INET, "No internet connection."}, {FailPopupTypes.SERV, "Google Play is not available."},
            {FailPopupTypes.FB, "Facebook is not available."}, {FailPopupTypes.TWITTER, "Twitter is not available."},
            {FailPopupTypes.G_P, "Google+ is not available."}, {FailPopupTypes.PAY, "title"}, {FailPopupTypes.BUY, "title"}
        };
        // Each type sets its title, except PAY and BUY, which keep the prefab's text. OK always
        // leaves no popup open.
        foreach (var t in titles)
        {
            PopupBase fail = pm.ShowFailPopup(t.Key);
            Assert.Equal(t.Value, Title(fail));
            Build.Tap(fail, "OnOK");
            Assert.False(pm.isPopup);
        }

        // GameGUI stays hidden while a wheel is open, and only hiding the first wheel brings it
        // back.
        GameObject gui = new GameObject("gui", typeof(GameGUI));
        PopupBase wheel = pm.ShowPopup(PopupTypes.LOADING_WHEEL);
        Assert.False(gui.activeSelf);
        PopupBase upper = pm.ShowPopup(PopupTypes.LOADING_WHEEL);
        pm.HidePopup(upper);
        Assert.False(gui.activeSelf);
        pm.HidePopup(wheel);
        Assert.True(gui.activeSelf);
    }
}
