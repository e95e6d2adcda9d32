/*
 * Menu loads scenes the way the game reaches them, records won levels, and turns a scene object
 * into a screen tap through the right camera. MenuTests follows the menu through several flows:
 * the start and its opening cutscene, the loaders' loading screen and state, the progress shown
 * for each world, zooming onto a level and back out, locked worlds, and completing a world or the
 * whole game. In most cases, progress from Complete and the main-menu flag set by Load decide what
 * the menu shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The example's scenes, progress as levels won leave it, and taps through the cameras.
static class Menu
{
    public static void Load(string scene, bool mainMenu = true)
    {
        // The flag is set before loading, so the menu scene reads it when it starts.
        MainMenuManager.EnableMainMenuOnLoad(mainMenu);
        Scenes.Register();
        if (scene != "MenuScene")
            EngineHost.LoadScene(scene);
        else
        {
            // As after the start, the menu's first entry comes from the opening.
            SceneLoader.LoadScene(SceneType.OPENING);
            SceneLoader.LoadScene(SceneType.MENU);
            // A load shows its loading plane for one frame and finishes two frames later, as the
            // loader checks show. Three frames let both queued loads complete.
            EngineHost.Frames(3);
        }
        EngineHost.Frame();
    }

    // Wins the world's first levels with three stars, as the level flow records them.
    public static void Complete(int world, int levels)
    {
        // Every level is made current and then saved with 3 stars, so the last level won stays
        // current. Complete(w, 25) fills a world, and the menu moves on to the next one.
        for (int level = 0; level < levels; level++)
        {
            PlayerProfile.instance.SetCurrentLevel(world, level);
            PlayerProfile.instance.SaveLevelResult(3, 10f);
        }
    }

    // Where the object shows on the screen: a level marker through the menu camera, the rest
    // through the GUI camera.
    public static Vector2 ScreenOf(Transform target)
    {
        Camera camera = target.GetComponent<MainMenuLevelItem>() != null
            ? CameraController.instance.GetComponent<Camera>()
            : GameObject.Find("gui_camera").GetComponent<Camera>();
        // The depth in z is dropped; a tap needs only the screen position.
        Vector3 point = camera.WorldToScreenPoint(target.position);
        return new Vector2(point.x, point.y);
    }

    public static void Tap(Transform target)
    {
        EngineHost.Tap(ScreenOf(target));
        // The two frames let the press and the release each be handled.
        EngineHost.Frames(2);
    }

    public static Transform GuiButton(string name)
    {
        // GUI buttons hang under gui_camera by name. An unknown name gives null, and the first use
        // of it throws.
        return GameObject.Find("gui_camera").transform.Find(name);
    }
}

public class MenuTests : GameTest
{
    [Fact]
    public void TheStartOpensOnTheMainMenuAndPlayRunsTheCutsceneIntoLevelSelection()
    {
        // The saved quality comes back at start as Platform.hardwareLevel.
        SaveManager.SaveQuality(HardwareLevel.LEVEL_0);
        Menu.Complete(0, 25);
        var events = new List<string>();
        SceneLoader.StartScene_Event += (cur, prev) => events.Add("before " + cur + " from " + prev);
        SceneLoader.StartScene2_Event += (cur, prev) => events.Add("load " + cur);
        // Started offline, analytics set up on the first scene load that finds the network.
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Menu.Load("Start");
        EngineHost.Frame();
        // Nothing is logged while offline. Once the network is reachable, a second of running logs
        // LaunchGame.
        Assert.Empty(NerdFlurry.events);
        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineHost.RunFor(1f);
        Assert.Equal(("CSOpening", HardwareLevel.LEVEL_0), (Application.loadedLevelName, Platform.hardwareLevel));
        Assert.Contains(NerdFlurry.events, e => e.eventId == "LaunchGame");
        Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
        // The opening's main menu opens the achievements list.
        AchievementTests.BuildAchievementPopups();
        // RequireReceiver makes the call fail if the main menu popup has no OnGameCenter.
        PopupManager.instance.currentPopup.SendMessage("OnGameCenter", SendMessageOptions.RequireReceiver);
        Assert.Equal(17, Assert.IsType<AchievmentsPopup>(PopupManager.instance.currentPopup).parent.childCount);
        PopupManager.instance.HideCurrentPopup();
        EngineHost.RunFor(0.5f);

        CSOpenCutscene cutscene = CSOpenCutscene.instance;
        Menu.Tap(PopupManager.instance.currentPopup.transform.Find("Play"));
        Assert.False(PopupManager.instance.isPopup);
        // One second before the cutscene's length the opening is still loaded; 1.5 seconds later
        // the cutscene has finished.
        EngineHost.RunFor(Scenes.CUTSCENE_LENGTH - 1f);
        Assert.Equal("CSOpening", Application.loadedLevelName);
        EngineHost.RunFor(1.5f);
        Assert.True(cutscene.isFinished);
        // With world 0 won, the menu opens on world 1 showing its GUI. At quality LEVEL_0 only the
        // first preset is kept, and the second has been destroyed.
        Assert.Equal(("MenuScene", 1), (Application.loadedLevelName, MainMenuManager.instance.currentWorldNum));
        Assert.True(MenuGUI.instance.isShowing);
        Assert.False(PopupManager.instance.isPopup);
        Assert.True(MainMenuManager.instance[0].qHelper.presets[0].activeSelf);
        Assert.True(MainMenuManager.instance[0].qHelper.presets[1] == null);
        // Each load fires StartScene_Event first, with the previous type, and StartScene2_Event
        // afterwards.
        Assert.Equal(new[] { "before OPENING from NONE", "load OPENING", "before MENU from OPENING", "load MENU" }, events);

        // Pausing schedules three notifications and ends the analytics session. Resuming clears
        // them and reopens it, and quitting ends it again.
        EngineHost.Pause(true);
        Assert.Equal(3, AndroidNotificationManager.Instance.scheduled.Count);
        Assert.True(NerdFlurry.events.Last().ended);
        EngineHost.Pause(false);
        Assert.Empty(AndroidNotificationManager.Instance.scheduled);
        Assert.False(NerdFlurry.events.Last().ended);
        EngineHost.Quit();
        Assert.True(NerdFlurry.events.Last().ended);
    }

    [Fact]
    public void TheLoaderShowsLoadingUnlessForALevelAndNoneReloadsTheSameType()
    {
        Scenes.Register();
        SceneLoader.LoadScene(SceneType.OPENING);
        EngineHost.Frame();
        SceneLoader loader = Object.FindObjectOfType<SceneLoader>();
        Assert.True(loader.loadingPlane.activeSelf);
        Assert.Equal("Loading...", loader.loadingText.text);
        EngineHost.Frames(2);
        Assert.Equal("CSOpening", Application.loadedLevelName);

        // Loading NONE keeps the opening scene and records OPENING as the previous type.
        SceneLoader.LoadScene(SceneType.NONE);
        EngineHost.Frames(3);
        Assert.Equal(("CSOpening", SceneType.OPENING), (Application.loadedLevelName, SceneLoader.prevSceneType));

        SceneLoader.LoadScene(SceneType.LEVEL);
        EngineHost.Frame();
        // A level load never shows the loading plane.
        Assert.False(Object.FindObjectOfType<SceneLoader>().loadingPlane.activeSelf);
        EngineHost.Frames(2);
        Assert.Equal("GameScene", Application.loadedLevelName);

        // SceneLoader1 keeps a state of its own and loads through SceneManager.
        EngineHost.RegisterScene("SceneLoader", () => {
            GameObject go = new GameObject("loader");
            go.SetActive(false);
            SceneLoader1 other = go.AddComponent<SceneLoader1>();
            other.loadingPlane = Build.Child(go.transform, "plane");
            other.loadingText = Build.Text(go.transform, "text");
            go.SetActive(true);
        });
        // SceneLoader1 leaves SceneLoader's type at LEVEL, and its own previous type is NONE
        // because it has loaded nothing before.
        SceneLoader1.LoadScene(SceneType.OPENING);
        EngineHost.Frames(3);
        Assert.Equal(("CSOpening", SceneType.LEVEL, SceneType.NONE), (Application.loadedLevelName, SceneLoader.sceneType, SceneLoader1.prevSceneType));
    }

    [Fact]
    public void TheMenuShowsProgressFromTheLastWorldReachedAndPlayZoomsToIt()
    {
        // World 0 is fully won and world 1 has its first four levels won. The menu opens on world
        // 1: level index 3 is completed, 4 is open and labelled "5", and 5 is unavailable with its
        // info hidden.
        Menu.Complete(0, 25);
        Menu.Complete(1, 4);
        Menu.Load("MenuScene");
        MainMenuManager menu = MainMenuManager.instance;
        MainMenuWorldItem world = menu[1];
        Assert.Equal(1, menu.currentWorldNum);
        Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
        Assert.Equal(new[] { LevelState.COMPLETED, LevelState.OPENED, LevelState.UNAVAILABLE }, new[] { world[3].levelState, world[4].levelState, world[5].levelState });
        Assert.Equal(3, world[3].GetStarsCount());
        Assert.Equal((4, "5"), (world.openedLevel, world[4].textMesh.text));
        Assert.False(world[5].levelInfo.activeSelf);
        // Only levels in the current world take taps. Only a completed world's sun is shown, and
        // only world 0 has its light preset on.
        Assert.True(world[4].collider.enabled && !menu[0][0].collider.enabled);
        Assert.Equal(new[] { true, false, false }, new[] { menu[0].mainSun.activeSelf, world.mainSun.activeSelf, menu[2].mainSun.activeSelf });
        Assert.True(menu[0].qHelper.enabledPreset.Find("Light").gameObject.activeSelf);
        Assert.False(world.qHelper.enabledPreset.Find("Light").gameObject.activeSelf);

        // A tap on a level under the main menu does nothing; Play shows the level selection.
        Menu.Tap(world[4].transform);
        Menu.Tap(PopupManager.instance.currentPopup.transform.Find("Play"));
        EngineHost.RunFor(1f);
        Assert.Equal("MenuScene", Application.loadedLevelName);
        // Play zooms out to the world view and shows both Next and Prev.
        Assert.True(CameraController.instance.isWorldView);
        Assert.True(Menu.GuiButton("Next").gameObject.activeSelf && Menu.GuiButton("Prev").gameObject.activeSelf);
    }

    [Fact]
    public void BackFromALevelZoomsOntoTheNextLevelAndBackZoomsOut()
    {
        // Levels 0 to 2 are won, so level 0,3 is the current level when the menu comes back from
        // the game scene.
        Menu.Complete(0, 3);
        Menu.Load("MenuScene");
        SceneLoader.LoadScene(SceneType.LEVEL);
        EngineHost.RunFor(0.5f);
        // Cleared before the return, so the menu zooms onto the current level instead of showing
        // the main menu.
        MainMenuManager.EnableMainMenuOnLoad(false);
        SceneLoader.LoadScene(SceneType.MENU);
        EngineHost.RunFor(0.5f);

        Transform camera = CameraController.instance.transform;
        Assert.Equal(new KeyValuePair<int, int>(0, 3), PlayerProfile.currentLevel);
        Assert.False(CameraController.instance.isWorldView);
        // The zoomed camera lines up with level 3 in x (to 2 decimals) and sits at z=550. Only
        // Back is shown.
        Assert.Equal(MainMenuManager.instance[0][3].transform.position.x, camera.position.x, 2);
        Assert.Equal(550f, camera.position.z);
        Assert.True(Menu.GuiButton("Back").gameObject.activeSelf);
        Assert.False(Menu.GuiButton("Next").gameObject.activeSelf);

        Menu.Tap(Menu.GuiButton("Back"));
        EngineHost.RunFor(1f);
        Assert.True(CameraController.instance.isWorldView);
        // Back moves the camera to the world's remoteness point and brings Next back.
        Assert.Equal(MainMenuManager.instance[0].remoteness, camera.position);
        Assert.True(Menu.GuiButton("Next").gameObject.activeSelf);
    }

    [Fact]
    public void ALockedWorldOffersTheUnlockAndAnOpenLevelLoadsAfterTheFade()
    {
        Menu.Complete(0, 25);
        Menu.Complete(1, 25);
        Menu.Load("MenuScene", false);
        MainMenuManager menu = MainMenuManager.instance;
        // With worlds 0 and 1 won, the menu opens on world 2.
        Assert.Equal(2, menu.currentWorldNum);

        Menu.Tap(menu[2][0].transform);
        // A tap on the locked world's level opens the buy popup, and that level still becomes
        // current.
        Assert.IsType<BuyPopup>(PopupManager.instance.currentPopup);
        Assert.Equal(new KeyValuePair<int, int>(2, 0), PlayerProfile.currentLevel);
        Menu.Tap(PopupManager.instance.currentPopup.transform.Find("Close"));
        EngineHost.RunFor(0.5f);

        // No level starts while the camera moves.
        Menu.Tap(Menu.GuiButton("Prev"));
        // While the camera is moving, a tap on a level is ignored and the current level stays 2,0.
        Assert.True(CameraController.instance.loadingForbidden);
        Menu.Tap(menu[1][0].transform);
        EngineHost.RunFor(1f);
        Assert.Equal(1, menu.currentWorldNum);
        Assert.False(menu[2][0].collider.enabled);
        Assert.Equal(new KeyValuePair<int, int>(2, 0), PlayerProfile.currentLevel);

        // Once the camera has stopped, the tap hides the GUI, makes level 1,0 current and loads it
        // after the fade.
        Menu.Tap(menu[1][0].transform);
        Assert.False(MenuGUI.instance.isShowing);
        Assert.Equal(new KeyValuePair<int, int>(1, 0), PlayerProfile.currentLevel);
        EngineHost.RunFor(1f);
        Assert.Equal("GameScene", Application.loadedLevelName);
    }

    [Fact]
    public void ACompletedWorldBearsItsSunThenTheCameraMovesToTheNextWorld()
    {
        Menu.Complete(0, 25);
        // Set before the load, so the menu starts the world-completion sequence instead of its
        // GUI.
        CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
        Menu.Load("MenuScene", false);
        MainMenuManager menu = MainMenuManager.instance;
        Material stuff = menu[0].fadeRenderrer[0].sharedMaterial;
        Assert.False(MenuGUI.instance.isShowing);
        Assert.False(menu[0].mainSun.activeSelf || menu[0][0].collider.enabled);
        Assert.True(menu[0].qHelper.enabledPreset.Find("Dark").gameObject.activeSelf);
        // The world starts dark, with _Val at 0.8 and its sun and level colliders off. After 3.2
        // seconds _Val reaches 0 and the sun shows, and about 2 seconds later the complete popup
        // opens.
        Assert.Equal(0.8f, stuff.GetFloat("_Val"));

        EngineHost.RunFor(3.2f);
        Assert.True(menu[0].mainSun.activeSelf);
        Assert.False(menu[0].qHelper.enabledPreset.Find("Dark").gameObject.activeSelf);
        Assert.Equal(0f, stuff.GetFloat("_Val"));
        Assert.False(CameraController.instance.comets.activeSelf);
        EngineHost.RunFor(2f);
        CompletePopup popup = Assert.IsType<CompletePopup>(PopupManager.instance.currentPopup);
        Assert.Equal("World 1", popup.titleLabel.text);

        // OK moves the camera to world 1 and zooms onto its first level at z=550. It also makes
        // that level current, shows the GUI and clears the completion state.
        Menu.Tap(popup.transform.Find("OK"));
        EngineHost.RunFor(3f);
        Transform camera = CameraController.instance.transform;
        Assert.Equal(1, menu.currentWorldNum);
        Assert.False(CameraController.instance.isWorldView);
        Assert.Equal(550f, camera.position.z);
        Assert.Equal(new KeyValuePair<int, int>(1, 0), PlayerProfile.currentLevel);
        Assert.True(menu[1][0].collider.enabled && !menu[0][0].collider.enabled);
        Assert.True(MenuGUI.instance.isShowing);
        Assert.Equal(OpenWorld.NONE, CSCompleteWorld.worldCompleted);
    }

    [Fact]
    public void TheLastWorldCompletedEndsTheGameInWorldView()
    {
        // With every world won, the sequence ends in the complete-game popup for the last world.
        // It also finishes AchGameCompleted.
        for (int world = 0; world < GameConstants.WORLDS_COUNT; world++)
            Menu.Complete(world, 25);
        CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
        Menu.Load("MenuScene", false);
        EngineHost.RunFor(5.5f);
        CompleteGamePopup popup = Assert.IsType<CompleteGamePopup>(PopupManager.instance.currentPopup);
        Assert.Equal("World 6", popup.titleText.text);
        Assert.Contains(AchManager.instance.doneAchievements, a => a.name == "AchGameCompleted");

        Menu.Tap(popup.transform.Find("OK"));
        MainMenuManager menu = MainMenuManager.instance;
        // OK leaves the last world in the world view without a Next button, and its last level can
        // still be tapped and shows its info.
        Assert.Equal(5, menu.currentWorldNum);
        Assert.True(CameraController.instance.isWorldView);
        Assert.True(MenuGUI.instance.isShowing && !Menu.GuiButton("Next").gameObject.activeSelf);
        Assert.True(menu[5][24].collider.enabled && menu[5][24].levelInfo.activeSelf);

        // Its last level won again, the menu stays on it with its levels and the suns in view.
        CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
        Menu.Load("MenuScene", false);
        EngineHost.RunFor(1f);
        menu = MainMenuManager.instance;
        // When the last level is only replayed, the last world stays in view with its level
        // tappable, and the suns of the last two worlds are shown.
        Assert.True(menu[5][24].collider.enabled && menu[4].mainSun.activeSelf && menu[5].mainSun.activeSelf);
    }
}
