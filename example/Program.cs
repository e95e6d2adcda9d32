/*
 * Drives the game from start to finish in one run. It registers the scenes, writes save data, then
 * walks from the start scene through the exit prompt, the cutscene, a world that is not bought, a
 * level and its win, printing the screen after every step. Tap turns a scene object into a screen
 * point through the camera that draws it and hands that point to EngineHost.Tap. Show reads
 * popups, the cutscene, menu buttons, level objects and the world map straight from the live
 * objects, and Levels folds the map's items into runs. Errors that EngineHost collects are printed
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stands in for the engine's player: registers the scenes, starts the game from its first scene,
/// runs frames and taps what a player would, printing what the screen shows after each step.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        // The save data is written before the first scene loads, so the scenes that load find it.
        SavedGame();

        EngineHost.LoadScene("Start");
        EngineHost.RunFor(1f);
        Show("The game starts from its first scene and opens on the main menu");

        EngineHost.PressBack();
        EngineHost.Frame();
        Show("The back key asks whether to leave the game");
        Tap(Popup("EXIT").Find("Cancel"));
        Show("Cancel keeps the game");

        Tap(Popup("MAIN_MENU").Find("Play"));
        Show("Play starts the opening cutscene");
        // This waits 5 + 1 = 6 seconds, one second past the length of the flight clip.
        EngineHost.RunFor(Scenes.CUTSCENE_LENGTH + 1f);
        Show("The cutscene has run: the menu scene opens on world 3, the last world open");

        // Indices are zero-based: (2, 0) is world 3, level 1.
        Tap(Level(2, 0));
        Show("Tapping level 1 of world 3, a world not bought");
        Tap(Popup("UNLOCK").Find("Close"));

        // Prev is a child of gui_camera. It carries no MainMenuLevelItem, so Tap uses the GUI
        // camera.
        Tap(GameObject.Find("gui_camera").transform.Find("Prev"));
        // (1, 24) is world 2, level 25. A level item makes Tap use the camera of the
        // CameraController.
        Tap(Level(1, 24));
        EngineHost.RunFor(1f);
        Show("Back on world 2, tapping its level 25");

        EngineHost.RunFor(3f);
        Show("The beam goes through the star and the fragment onto the bud, which lights");
        // Touch lies in the level, not before the GUI camera, so the tap goes through Camera.main,
        // the game scene's downward camera tagged MainCamera.
        Tap(UnityEngine.Object.FindObjectOfType<BudObject>().transform.Find("Touch"), Camera.main);
        EngineHost.RunFor(4f);
        Show("A tap on the lit bud ends the level: the star flies home and the win popup shows it");
        Tap(Popup("WIN").Find("Menu"));
        EngineHost.RunFor(2f);
        Show("The win popup's button leads back to the menu");

        foreach (string error in EngineHost.errors)
            Console.WriteLine("error: " + error);
    }

    /// <summary>
    /// What the device holds from earlier plays: worlds 1 and 2 completed with three stars, the
    /// first level of world 3 open, its unlock not bought. It stays in memory.
    /// </summary>
    static void SavedGame()
    {
        // 2 × 25 = 50 levels are marked COMPLETED with three stars. Only world index 2, level 0 is
        // then set OPENED.
        for (int world = 0; world < 2; world++)
            for (int level = 0; level < GameConstants.LEVELS_COUNT_ON_WORLD; level++)
            {
                SaveManager.SaveLevelCompleteness(world, level, LevelState.COMPLETED);
                SaveManager.SaveStarsForLevel(world, level, 3);
            }
        SaveManager.SaveLevelCompleteness(2, 0, LevelState.OPENED);
    }

    /// <summary>
    /// Taps the object where the camera that shows it puts it on the screen, then lets a second pass.
    /// </summary>
    static void Tap(Transform target, Camera camera = null)
    {
        // With no camera given, level items are projected through the menu's CameraController
        // camera and everything else through the GUI camera.
        if (camera == null)
            camera = target.GetComponent<MainMenuLevelItem>() != null
                ? SingleScript<CameraController>.instance.GetComponent<Camera>()
                : GameObject.Find("gui_camera").GetComponent<Camera>();
        // WorldToScreenPoint gives pixel x and y plus depth in z; only x and y are tapped.
        Vector3 point = camera.WorldToScreenPoint(target.position);
        EngineHost.Tap(new Vector2(point.x, point.y));
        // Every tap is followed by 1.5 seconds of frames, so each step's results show before Show
        // prints.
        EngineHost.RunFor(1.5f);
    }

    static Transform Popup(string type)
    {
        // The match is on a name prefix, so COMPLETE would also match a COMPLETE_GAME popup. First
        // throws InvalidOperationException when no popup matches.
        return Popups().First(p => p.name.StartsWith(type)).transform;
    }

    static Transform Level(int world, int level)
    {
        return SingleScript<MainMenuManager>.instance[world][level].transform;
    }

    static IEnumerable<PopupBase> Popups()
    {
        // The untyped FindObjectsOfType returns an Object array, hence the Cast.
        return UnityEngine.Object.FindObjectsOfType(typeof(PopupBase)).Cast<PopupBase>();
    }

    static void Show(string step)
    {
        Console.WriteLine();
        Console.WriteLine("== " + step);
        Console.WriteLine("scene:  " + Application.loadedLevelName);
        foreach (PopupBase popup in Popups())
            Console.WriteLine("popup:  " + popup.name.Replace("(Clone)", "") + Texts(popup.gameObject) + " " + Buttons(popup.gameObject)
                + (popup is WinPopup ? " stars shown: " + ((WinPopup)popup).stars.Count(s => s.activeSelf) : ""));
        if (!SingleScript<CSOpenCutscene>.isNull)
        {
            CSOpenCutscene cutscene = SingleScript<CSOpenCutscene>.instance;
            // The line reads playing while the flight clip plays, finished once the cutscene
            // reports it, and waits for Play otherwise.
            Console.WriteLine("cutscene: " + (cutscene.cam.GetComponent<Animation>().isPlaying ? "playing" : cutscene.isFinished ? "finished" : "waits for Play"));
        }
        GameObject gui = GameObject.Find("gui_camera");
        // The menu line prints only when the GUI camera has at least one button under it.
        if (gui != null && Buttons(gui) != "")
            Console.WriteLine("menu:   " + Buttons(gui));
        if (Application.loadedLevelName == "GameScene")
        {
            // currentLevel holds zero-based world and level numbers, so +1 gives the numbers a
            // player sees.
            Console.WriteLine("level:  world " + (PlayerProfile.currentLevel.Key + 1) + ", level " + (PlayerProfile.currentLevel.Value + 1)
                + ", stars lit: " + StarsManager.StarsCount + " " + Buttons(SingleScript<GameGUI>.instance.gameObject));
            foreach (LevelObject levelObject in UnityEngine.Object.FindObjectsOfType(typeof(LevelObject)))
                Console.WriteLine("object: " + levelObject.name + " " + levelObject.objectType + " " + levelObject.objectState);
        }
        // Outside the menu scene there is no world map to print.
        if (SingleScript<MainMenuManager>.isNull)
            return;
        MainMenuManager menu = SingleScript<MainMenuManager>.instance;
        CameraController camera = SingleScript<CameraController>.instance;
        Console.WriteLine("camera: " + (camera.isWorldView ? "world view of world " : "zoomed on world ") + (menu.currentWorldNum + 1) + " (suns show on the worlds in view)");
        for (int i = 0; i < GameConstants.WORLDS_COUNT; i++)
            Console.WriteLine((i == menu.currentWorldNum ? "> " : "  ") + "world " + (i + 1) + (menu[i].mainSun.activeSelf ? " (sun)" : "      ") + ": " + Levels(menu[i]));
    }

    /// <summary>
    /// The levels in runs of one state, with the stars they show: "1-25 COMPLETED ***".
    /// </summary>
    static string Levels(MainMenuWorldItem world)
    {
        var runs = new List<string>();
        MainMenuLevelItem[] items = world.levelItems;
        // Runs are formed from neighbouring items with the same state and stars. For 24 completed
        // levels with three stars followed by one with two, last climbs to 23 and gives "1-24
        // COMPLETED ***", then first = 24 gives "25 COMPLETED **". An item with no stars gets no
        // star suffix.
        for (int first = 0, last; first < items.Length; first = last + 1)
        {
            // The empty body only moves last forward to the end of the run.
            for (last = first; last + 1 < items.Length && Same(items[last + 1], items[first]); last++) { }
            runs.Add((first == last ? "" + (first + 1) : (first + 1) + "-" + (last + 1)) + " " + items[first].levelState
                + (items[first].GetStarsCount() > 0 ? " " + new string('*', items[first].GetStarsCount()) : ""));
        }
        return string.Join(", ", runs);
    }

    static bool Same(MainMenuLevelItem a, MainMenuLevelItem b)
    {
        return a.levelState == b.levelState && a.GetStarsCount() == b.GetStarsCount();
    }

    static string Texts(GameObject root)
    {
        // Empty texts are skipped and every other one is quoted.
        string[] texts = root.GetComponentsInChildren<TextMesh>().Where(t => t.text != "").Select(t => "\"" + t.text + "\"").ToArray();
        return texts.Length > 0 ? " " + string.Join(" ", texts) : "";
    }

    static string Buttons(GameObject root)
    {
        // In Unity this overload skips inactive children, so hidden buttons are left out. With no
        // buttons at all it gives an empty string.
        return string.Join(" ", root.GetComponentsInChildren<GolButton>().Select(b => "[" + b.name + "]"));
    }
}
