/*
 * Builds the achievement list, achievement detail and Google sign-in popups by hand. It then
 * drives them through an achievement manager to check what the tiles and details show, how the
 * Google Play buttons respond to the network and sign-in, and how counted progress is kept.
 * BuildAchievementPopups must run before any of these popups is shown, because every check reads
 * fields it wires. Progress set through one manager is read back through a newly created one, so
 * it outlives the destroyed component.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    /// <summary>
    /// Each call makes its own GameObject, so a manager destroyed earlier is never reused and the
    /// new one must load any kept progress again.
    /// </summary>
    static AchManager Manager()
    {
        return new GameObject("ach").AddComponent<AchManager>();
    }

    /// <summary>
    /// The icon starts inactive, so activeSelf tells whether the popup turned it on. The
    /// MeshRenderer gives the detail popup a renderer to hold.
    /// </summary>
    static GameObject Icon(Component parent, string name)
    {
        GameObject icon = Build.Child(parent, name);
        icon.AddComponent<MeshRenderer>();
        icon.SetActive(false);
        return icon;
    }

    internal static void BuildAchievementPopups()
    {
        // Shop popups are built first. MenuTests also calls this, so the main menu's achievements
        // entry has a list to open.
        ShopTests.BuildShopPopups();
        AchievmentsPopup list = Build.Popup<AchievmentsPopup>(PopupTypes.ACHIEVMENTS);
        Build.Child(list, "buttons");
        list.titleText = Build.Text(list, "title");
        list.parent = Build.Child(list, "list").transform;
        list.scrollGag = Build.Child(list, "scrollGag").transform;
        // Built with no parent under prefab paths. The sign-in checks later tap OnAch and OnLb on
        // the list itself, so the list must carry instances of these.
        Build.Button<GolButton>(EngineHost.Prefab("Android/ach_button"), null, "OnAch");
        Build.Button<GolButton>(EngineHost.Prefab("Android/lb_button"), null, "OnLb");
        AchievmentButton tile = Build.Button<AchievmentButton>(EngineHost.Prefab("Prefabs/AchievmentButton"), null, null);
        // Every tile has two icons: achievement_icon is shown for a done achievement and
        // achievement_icon_? for one not yet done, as the first check asserts.
        Icon(tile, "achievement_icon");
        Icon(tile, "achievement_icon_?");
        list.buttonPrefab = tile.gameObject;

        AchievmentPopup detail = Build.Popup<AchievmentPopup>(PopupTypes.ACHIEVMENT);
        detail.achievmentTitle = Build.Text(detail, "title");
        detail.achievmentDesc = Build.Text(detail, "desc");
        detail.progressText = Build.Text(detail, "progress");
        detail.shareText = Build.Text(detail, "share");
        detail.achievmentIcon = Build.Child(detail, "icon");
        // The detail's renderer is the done icon's renderer, not the one on the "?" icon.
        detail.mRenderer = Icon(detail.achievmentIcon.transform, "achievement_icon").GetComponent<MeshRenderer>();
        Icon(detail.achievmentIcon.transform, "achievement_icon_?");
        detail.facebookButton = Build.Child(detail, "facebook");
        detail.twitterButton = Build.Child(detail, "twitter");
        detail.levelsButton = Build.Button(detail, "OnLevels").gameObject;
        // Hidden at the start; the detail shows it for AchMegaScore and leaves it hidden for
        // AchBUTTON.
        detail.levelsButton.SetActive(false);
        Build.Button(detail, "OnBack");

        GooglePopup google = Build.Popup<GooglePopup>(PopupTypes.G_PLUS);
        google.text = Build.Text(google, "text");
        Build.Button(google, "OnGPlus");
    }

    static AchievmentButton Tile(AchievmentsPopup list, string id)
    {
        // Tiles are matched by position: an achievement's index in allAchievments is used as its
        // index among the list's buttons. This holds only while the list makes one tile per
        // achievement in that order. An unknown id gives -1 and an index exception.
        int index = Array.FindIndex(AchManager.instance.allAchievments, a => a.name == id);
        return list.parent.GetComponentsInChildren<AchievmentButton>()[index];
    }

    static bool IconShown(Component holder, string name)
    {
        // Find returns null for a child that isn't there, so a wrong name throws instead of
        // failing the assert.
        return holder.transform.Find(name).gameObject.activeSelf;
    }

    [Fact]
    public void AchievementsListShowsDoneAndUndoneTilesAndOpensTheDetail()
    {
        BuildAchievementPopups();
        new GameObject("input", typeof(InputManager));
        AchManager ach = Manager();
        ach.AchievementDone("AchWorldCompleted0");
        // Three updates give the "Progress: 3/20" asserted later for AchBUTTON, which stays
        // undone.
        for (int i = 0; i < 3; i++)
            ach.UpdateAchievement("AchBUTTON");
        PopupManager pm = PopupManager.instance;
        EngineHost.Frame();

        AchievmentsPopup list = (AchievmentsPopup)pm.ShowPopup(PopupTypes.ACHIEVMENTS);
        // One done out of 17 gives "1/17", and there is one tile for each of the 17 achievements.
        Assert.Equal(("Achievements: 1/17", 17), (list.titleText.text, list.parent.childCount));
        Assert.True(IconShown(Tile(list, "AchWorldCompleted0"), "achievement_icon"));
        Assert.True(IconShown(Tile(list, "AchBUTTON"), "achievement_icon_?"));
        Assert.False(IconShown(Tile(list, "AchBUTTON"), "achievement_icon"));

        Build.Tap(Tile(list, "AchBUTTON"));
        AchievmentPopup detail = (AchievmentPopup)pm.currentPopup;
        Assert.Equal(("Button", "Light 20 buttons."), (detail.achievmentTitle.text, detail.achievmentDesc.text));
        Assert.Equal("Progress: 3/20", detail.progressText.text);
        Assert.False(detail.levelsButton.activeSelf);
        Build.Tap(detail, "OnBack");

        Build.Tap(Tile(list, "AchMegaScore"));
        detail = (AchievmentPopup)pm.currentPopup;
        // AchMegaScore shows no progress text, and it is the case that shows the levels button.
        Assert.Equal("", detail.progressText.text);
        Assert.True(detail.levelsButton.activeSelf);
        Build.Tap(detail, "OnBack");

        Build.Tap(Tile(list, "AchWorldCompleted0"));
        detail = (AchievmentPopup)pm.currentPopup;
        Assert.True(IconShown(detail.achievmentIcon.transform, "achievement_icon"));
        Assert.Equal("World 1 completed", detail.achievmentTitle.text);
        EngineHost.Frame();
        // Unity's == treats a destroyed object as null, so this passes once the facebook button
        // has been destroyed by the end of the frame.
        Assert.True(detail.facebookButton == null);
    }

    [Fact]
    public void GooglePlayButtonsAskToSignInFirstAndFailOffline()
    {
        BuildAchievementPopups();
        AchManager ach = Manager();
        PopupManager pm = PopupManager.instance;
        AchievmentsPopup list = (AchievmentsPopup)pm.ShowPopup(PopupTypes.ACHIEVMENTS);

        // Offline, OnAch shows the failure popup before any sign-in is asked for.
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Build.Tap(list, "OnAch");
        Assert.Equal("No internet connection.", ((FailPopup)pm.currentPopup).titleText.text);
        pm.HideCurrentPopup();

        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Build.Tap(list, "OnAch");
        GooglePopup google = (GooglePopup)pm.currentPopup;
        Assert.Equal("Sign in to Google Play to keep your achievements.", google.text.text);
        // The sign-in popup is still current; tapping OnGPlus while offline fails, and the
        // connection state stays unconfigured.
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Build.Tap(google, "OnGPlus");
        Assert.Equal("No internet connection.", ((FailPopup)pm.currentPopup).titleText.text);
        pm.HideCurrentPopup();
        Assert.Equal(GPConnectionState.STATE_UNCONFIGURED, GooglePlayConnection.State);

        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Online, the sign-in returns to the list. After that, OnAch and OnLb each open their
        // Google Play screen exactly once.
        Build.Tap(google, "OnGPlus");
        Assert.Same(list, pm.currentPopup);
        Build.Tap(list, "OnAch");
        Build.Tap(list, "OnLb");
        Assert.Equal((1, 1), (GooglePlayManager.Instance.achievementsUIShown, GooglePlayManager.Instance.leaderBoardsUIShown));

        ach.AchievementDone("AchGameCompleted");
        EngineHost.Frame();
        // AchGameCompleted is this manager's only done achievement, so the title is again "1/17".
        // Completion reports one step to Google Play.
        Assert.Equal(("Achievements: 1/17", 17), (list.titleText.text, list.parent.childCount));
        Assert.Equal(1, GooglePlayManager.Instance.reportedSteps["AchGameCompleted"]);
    }

    [Fact]
    public void CountedAchievementsAdvanceEachObjectCountsOnceAndProgressIsKept()
    {
        AchManager ach = Manager();
        // Only counted achievements answer true: AchCloudlet does, and AchWorldCompleted3 does
        // not.
        Assert.True(ach.IsAchievementCum("AchCloudlet"));
        Assert.False(ach.IsAchievementCum("AchWorldCompleted3"));

        // The same object id counts once: cloud1 twice plus cloud2 gives AchCloudlet a progress of
        // 2.
        new Achievement("AchCloudlet", "cloud1").ReportToAchievementManager();
        new Achievement("AchCloudlet", "cloud1").ReportToAchievementManager();
        new Achievement("AchCloudlet", "cloud2").ReportToAchievementManager();
        // A null object id still counts, so AchHOARDER reaches 1.
        ach.UpdateAchievement("AchHOARDER", null);
        ach.UpdateAchievement("AchMegaScore");
        // Twenty-five updates stop at the goal of 20 and finish AchCRYSTAL.
        for (int i = 0; i < 25; i++)
            ach.UpdateAchievement("AchCRYSTAL");

        // The old manager is destroyed at once, before the new one is created, so the values read
        // next come from saved progress.
        UnityEngine.Object.DestroyImmediate(ach.gameObject);
        ach = Manager();
        AchievementDescription[] all = ach.allAchievments;
        Assert.Equal(new[] { 2, 1, 20 }, new[] { "AchCloudlet", "AchHOARDER", "AchCRYSTAL" }.Select(id => all.First(a => a.name == id).progress));
        // Done achievements are listed in the order they finished: AchMegaScore after one update,
        // then AchCRYSTAL.
        Assert.Equal(new[] { "AchMegaScore", "AchCRYSTAL" }, ach.doneAchievements.Select(a => a.name));

        // A reset clears the done list and all progress, and a manager created afterwards also
        // sees 0 in total.
        ach.ResetAchievments();
        Assert.Empty(ach.doneAchievements);
        Assert.Equal(0, Manager().allAchievments.Sum(a => a.progress));
    }
}
