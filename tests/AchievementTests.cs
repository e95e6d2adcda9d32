using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    static AchManager Manager()
    {
        return new GameObject("ach").AddComponent<AchManager>();
    }

    static GameObject Icon(Component parent, string name)
    {
        GameObject icon = Build.Child(parent, name);
        icon.AddComponent<MeshRenderer>();
        icon.SetActive(false);
        return icon;
    }

    static void GooglePlayButton(string path, string handler)
    {
        GameObject go = EngineHost.Prefab(path);
        Build.Child(go.transform, "button_body");
        Build.Child(go.transform, "button_body_ON");
        GolButton button = go.AddComponent<GolButton>();
        button.invokeOnDown = "";
        button.invokeOnUp = handler;
    }

    /// <summary>
    /// The list, its tile, the detail, the sign-in popup and the fail popup.
    /// </summary>
    static void BuildAchievementPopups()
    {
        ShopTests.BuildShopPopups();
        AchievmentsPopup list = Build.Popup<AchievmentsPopup>(PopupTypes.ACHIEVMENTS);
        Build.Child(list, "buttons");
        list.titleText = Build.Text(list, "title");
        list.parent = Build.Child(list, "list").transform;
        list.scrollGag = Build.Child(list, "scrollGag").transform;
        Build.Button(list, "OnBack");
        GooglePlayButton("Android/ach_button", "OnAch");
        GooglePlayButton("Android/lb_button", "OnLb");

        GameObject tile = EngineHost.Prefab("Prefabs/AchievmentButton");
        Build.Child(tile.transform, "button_body");
        Build.Child(tile.transform, "button_body_ON");
        Icon(tile.transform, "achievement_icon");
        Icon(tile.transform, "achievement_icon_?");
        tile.AddComponent<AchievmentButton>().invokeOnDown = "";
        list.buttonPrefab = tile;

        AchievmentPopup detail = Build.Popup<AchievmentPopup>(PopupTypes.ACHIEVMENT);
        detail.achievmentTitle = Build.Text(detail, "title");
        detail.achievmentDesc = Build.Text(detail, "desc");
        detail.progressText = Build.Text(detail, "progress");
        detail.shareText = Build.Text(detail, "share");
        detail.achievmentIcon = Build.Child(detail, "icon");
        detail.mRenderer = Icon(detail.achievmentIcon.transform, "achievement_icon").GetComponent<MeshRenderer>();
        Icon(detail.achievmentIcon.transform, "achievement_icon_?");
        detail.facebookButton = Build.Child(detail, "facebook");
        detail.twitterButton = Build.Child(detail, "twitter");
        detail.levelsButton = Build.Button(detail, "OnLevels").gameObject;
        detail.levelsButton.SetActive(false);
        Build.Button(detail, "OnBack");

        GooglePopup google = Build.Popup<GooglePopup>(PopupTypes.G_PLUS);
        google.text = Build.Text(google, "text");
        Build.Button(google, "OnGPlus");
        Build.Button(google, "OnBack");
    }

    static AchievmentButton Tile(AchievmentsPopup list, string id)
    {
        int index = Array.FindIndex(SingleScript<AchManager>.instance.allAchievments, a => a.name == id);
        return list.parent.GetComponentsInChildren<AchievmentButton>()[index];
    }

    static bool IconShown(Component holder, string name)
    {
        return holder.transform.Find(name).gameObject.activeSelf;
    }

    [Fact]
    public void AchievementsListShowsDoneAndUndoneTilesAndOpensTheDetail()
    {
        BuildAchievementPopups();
        new GameObject("input").AddComponent<InputManager>();
        AchManager ach = Manager();
        ach.AchievementDone("AchWorldCompleted0");
        for (int i = 0; i < 3; i++)
            ach.UpdateAchievement("AchBUTTON");
        PopupManager pm = PopupManager.instance;
        EngineHost.Frame();

        AchievmentsPopup list = (AchievmentsPopup)pm.ShowPopup(PopupTypes.ACHIEVMENTS);
        Assert.Equal("Achievements: 1/17", list.titleText.text);
        Assert.Equal(17, list.parent.childCount);
        Assert.True(IconShown(Tile(list, "AchWorldCompleted0"), "achievement_icon"));
        Assert.True(IconShown(Tile(list, "AchBUTTON"), "achievement_icon_?"));
        Assert.False(IconShown(Tile(list, "AchBUTTON"), "achievement_icon"));

        Build.Tap(Tile(list, "AchBUTTON"));
        AchievmentPopup detail = (AchievmentPopup)pm.currentPopup;
        Assert.Equal("Button", detail.achievmentTitle.text);
        Assert.Equal("Light 20 buttons.", detail.achievmentDesc.text);
        Assert.Equal("Progress: 3/20", detail.progressText.text);
        Assert.False(detail.levelsButton.activeSelf);
        ShopTests.TapButton(detail, "OnBack");

        Build.Tap(Tile(list, "AchMegaScore"));
        detail = (AchievmentPopup)pm.currentPopup;
        Assert.Equal("", detail.progressText.text);
        Assert.True(detail.levelsButton.activeSelf);
        ShopTests.TapButton(detail, "OnBack");

        Build.Tap(Tile(list, "AchWorldCompleted0"));
        detail = (AchievmentPopup)pm.currentPopup;
        Assert.True(IconShown(detail.achievmentIcon.transform, "achievement_icon"));
        Assert.Equal("World 1 completed", detail.achievmentTitle.text);
        EngineHost.Frame();
        Assert.True(detail.facebookButton == null);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void GooglePlayButtonsAskToSignInFirstAndFailOffline()
    {
        BuildAchievementPopups();
        AchManager ach = Manager();
        PopupManager pm = PopupManager.instance;
        AchievmentsPopup list = (AchievmentsPopup)pm.ShowPopup(PopupTypes.ACHIEVMENTS);
        GolButton achButton = list.GetComponentsInChildren<GolButton>().First(b => b.invokeOnUp == "OnAch");

        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Build.Tap(achButton);
        Assert.Equal("No internet connection.", ((FailPopup)pm.currentPopup).titleText.text);
        pm.HideCurrentPopup();

        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Build.Tap(achButton);
        GooglePopup google = (GooglePopup)pm.currentPopup;
        Assert.Equal("Sign in to Google Play to keep your achievements.", google.text.text);
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        ShopTests.TapButton(google, "OnGPlus");
        Assert.Equal("No internet connection.", ((FailPopup)pm.currentPopup).titleText.text);
        pm.HideCurrentPopup();
        Assert.Equal(GPConnectionState.STATE_UNCONFIGURED, GooglePlayConnection.State);

        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ShopTests.TapButton(google, "OnGPlus");
        Assert.Same(list, pm.currentPopup);
        Build.Tap(achButton);
        ShopTests.TapButton(list, "OnLb");
        Assert.Equal(1, GooglePlayManager.Instance.achievementsUIShown);
        Assert.Equal(1, GooglePlayManager.Instance.leaderBoardsUIShown);

        ach.AchievementDone("AchGameCompleted");
        Assert.Equal("Achievements: 1/17", list.titleText.text);
        Assert.Equal(1, GooglePlayManager.Instance.reportedSteps["AchGameCompleted"]);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void CountedAchievementsAdvanceEachObjectCountsOnceAndProgressIsKept()
    {
        AchManager ach = Manager();
        Assert.True(ach.IsAchievementCum("AchCloudlet"));
        Assert.False(ach.IsAchievementCum("AchWorldCompleted3"));

        new Achievement("AchCloudlet", "cloud1").ReportToAchievementManager();
        new Achievement("AchCloudlet", "cloud1").ReportToAchievementManager();
        new Achievement("AchCloudlet", "cloud2").ReportToAchievementManager();
        ach.UpdateAchievement("AchHOARDER", null);
        ach.UpdateAchievement("AchMegaScore");
        for (int i = 0; i < 25; i++)
            ach.UpdateAchievement("AchCRYSTAL");

        UnityEngine.Object.DestroyImmediate(ach.gameObject);
        ach = Manager();
        AchievementDescription[] all = ach.allAchievments;
        Assert.Equal(2, all.First(a => a.name == "AchCloudlet").progress);
        Assert.Equal(1, all.First(a => a.name == "AchHOARDER").progress);
        Assert.Equal(20, all.First(a => a.name == "AchCRYSTAL").progress);
        Assert.Equal(new[] { "AchMegaScore", "AchCRYSTAL" }, ach.doneAchievements.Select(a => a.name));

        ach.ResetAchievments();
        Assert.Empty(ach.doneAchievements);
        Assert.Equal(0, Manager().allAchievments.Sum(a => a.progress));
    }
}
