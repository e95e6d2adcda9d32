/*
 * Feeds simulated touches and the back key into the menu, and into a lone button, to check several
 * input rules. A drag is not a tap. Turning input off silences all listeners except those passed,
 * while GUI buttons keep working. A button acts only after being held past its reaction time. Back
 * opens the exit popup on the main menu, and otherwise acts as the current popup's or the menu's
 * back.
 */
using UnityEngine;
using Xunit;

public class InputTests : GameTest
{
    /// <summary>
    /// Each phase gets its own frame, so the input manager sees the press, the move and the release
    /// in separate updates.
    /// </summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        EngineHost.Touch(from, TouchPhase.Began);
        EngineHost.Frame();
        EngineHost.Touch(to, TouchPhase.Moved);
        EngineHost.Frame();
        EngineHost.Touch(to, TouchPhase.Ended);
        EngineHost.Frame();
    }

    [Fact]
    public void ADragIsNotATapAndInputOffLeavesOnlyTheListenersPassed()
    {
        Menu.Load("MenuScene", false);
        MainMenuLevelItem level = MainMenuManager.instance[0][0];
        Vector2 at = Menu.ScreenOf(level.transform);

        // A 30-pixel drag from a level marker counts as a move. It is not a GUI drag and does not
        // block level loading.
        Drag(at, at + new Vector2(30f, 0f));
        Assert.True(InputManager.instance.hasMoved);
        Assert.False(InputManager.instance.guiMoved);
        Assert.False(CameraController.instance.loadingForbidden);

        // A button dragged off is freed without its action.
        Transform next = Menu.GuiButton("Next");
        // The press starts on Next and ends far from it. The button body stays shown and the world
        // does not change.
        Drag(Menu.ScreenOf(next), new Vector2(640f, 100f));
        Assert.True(InputManager.instance.guiMoved);
        Assert.True(next.Find("button_body").gameObject.activeSelf);
        EngineHost.RunFor(1f);
        Assert.Equal(0, MainMenuManager.instance.currentWorldNum);

        // Input off stops the listeners; buttons still work.
        InputManager.instance.SetEnable(false);
        Menu.Tap(level.transform);
        EngineHost.RunFor(1f);
        // With listeners off, the tap on the level loads nothing.
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Menu.Tap(next);
        EngineHost.RunFor(1f);
        Assert.Equal(1, MainMenuManager.instance.currentWorldNum);

        // The level passed as the second argument stays a listener. Prev brings world 0 back into
        // view first, so its tap then loads the game scene.
        InputManager.instance.SetEnable(false, level);
        Menu.Tap(Menu.GuiButton("Prev"));
        EngineHost.RunFor(1f);
        Menu.Tap(level.transform);
        EngineHost.RunFor(1f);
        Assert.Equal("GameScene", Application.loadedLevelName);
    }

    [Fact]
    public void AButtonSendsItsHelperOnlyWhenHeldPastItsReactionTime()
    {
        GolButton button = Build.Button(new GameObject("target").transform, "");
        // The target has no action method, so only OnAction_Event shows whether the button acted.
        button.reactionTime = 0.5f;
        button.helperMethod = "OnHeld";
        int actions = 0;
        button.OnAction_Event += () => actions++;
        // A tap releases before 0.5 seconds, so no action follows. A press held with OnTouchDown
        // for a whole second acts once.
        Build.Tap(button);
        EngineHost.RunFor(1f);
        Assert.Equal(0, actions);
        button.OnTouchDown();
        EngineHost.RunFor(1f);
        Assert.Equal(1, actions);
    }

    [Fact]
    public void TheBackKeyOpensExitOnTheMainMenuAndIsThePopupsOrTheMenusBack()
    {
        CreditsPopup credits = Build.Popup<CreditsPopup>(PopupTypes.CREDITS);
        // The credits popup gets a version text before the start scene loads and shows it.
        credits.ver = Build.Text(credits, "version");
        Menu.Load("Start");
        EngineHost.RunFor(1f);
        // On the start scene's main menu, back opens the exit popup, and its Cancel closes it.
        EngineHost.PressBack();
        EngineHost.Frame();
        Assert.IsType<ExitPopup>(PopupManager.instance.currentPopup);
        Menu.Tap(PopupManager.instance.currentPopup.transform.Find("Cancel"));

        // Credits hide the cutscene camera, and back returns to the main menu with the camera
        // shown again.
        PopupManager.instance.ShowPopup(PopupTypes.CREDITS);
        Assert.False(CSOpenCutscene.instance.cam.activeSelf);
        EngineHost.PressBack();
        EngineHost.Frame();
        Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
        Assert.True(CSOpenCutscene.instance.cam.activeSelf);

        // Returning from a level without the main menu zooms onto a level. The first back zooms
        // out to the world view; the second opens the main menu, hides the menu GUI and does not
        // quit.
        MainMenuManager.EnableMainMenuOnLoad(false);
        SceneLoader.LoadScene(SceneType.LEVEL);
        EngineHost.RunFor(0.5f);
        SceneLoader.LoadScene(SceneType.MENU);
        EngineHost.RunFor(0.5f);
        Assert.False(CameraController.instance.isWorldView);
        EngineHost.PressBack();
        EngineHost.RunFor(1.5f);
        Assert.True(CameraController.instance.isWorldView);
        EngineHost.PressBack();
        EngineHost.Frame();
        Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
        Assert.False(MenuGUI.instance.isShowing);
        Assert.False(EngineHost.quitRequested);
    }
}
