/*
 * Registers each scene name with the method that builds it, builds the prefabs that the menu and
 * popups load, and holds helpers that both parts of Scenes use. Register builds the level, the six
 * worlds, sky, stars, level item, sun and popup prefabs once, up front. Every scene builder makes
 * its roots with Root, fills their fields, then wakes them with Activate in a chosen order.
 * Buttons are GolButtons whose invokeOnUp names a handler on a target object. They sit 500 units
 * ahead of the GUI camera at GUI_CAMERA, which draws over the world camera.
 */
using System;
using UnityEngine;

/// <summary>
/// The scenes and prefabs that the start and the menu load, built from the game's own components
/// with only the children and fields that the code looks up; art is left blank. Popups and the
/// menu's buttons lie before a GUI camera drawn over the world's.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The length in seconds of the opening flight clip; Program waits one second past it.
    /// </summary>
    public const float CUTSCENE_LENGTH = 5f;

    /// <summary>
    /// Buttons under the GUI camera are placed at local z = 500 so that they lie ahead of this
    /// point.
    /// </summary>
    static readonly Vector3 GUI_CAMERA = new Vector3(0f, 440f, -500f);

    public static void Register()
    {
        // The start scene holds nothing but the GameStart root.
        EngineHost.RegisterScene("Start", () => Activate(Root("start", typeof(GameStart))));
        EngineHost.RegisterScene("SceneLoader", BuildLoader);
        EngineHost.RegisterScene("CSOpening", BuildOpening);
        EngineHost.RegisterScene("MenuScene", BuildMenu);
        EngineHost.RegisterScene("GameScene", BuildGame);
        RegisterLevel();

        // One material is shared by every world's faded renderer.
        Material stuff = new Material(Shader.Find("Menu/Stuff"));
        for (int i = 0; i < GameConstants.WORLDS_COUNT; i++)
            Menu("w_" + i, World(i, stuff));
        Menu("sky", Prefab("Prefabs/MenuNorm/sky"));
        GameObject stars = Prefab("Prefabs/MenuNorm/stars");
        stars.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Menu/Stars"));
        Child(stars, "comets");
        Menu("stars", stars);
        Menu("level", LevelItem());
        Prefab("Prefabs/Fly");
        // The sun-born particles last 2 seconds.
        Child(Prefab("Prefabs/SunBorn"), "particles").AddComponent<ParticleSystem>().duration = 2f;
        RegisterPopups();
    }

    static void BuildLoader()
    {
        GameObject go = Root("loader");
        SceneLoader loader = go.AddComponent<SceneLoader>();
        loader.loadingPlane = Child(go, "plane");
        // The loading plane starts hidden.
        loader.loadingPlane.SetActive(false);
        loader.loadingText = Text(go, "text");
        Activate(go);
    }

    static void BuildOpening()
    {
        GuiCamera();
        GameObject cam = Root("cutscene_camera", typeof(Camera));
        Animation flight = cam.AddComponent<Animation>();
        // The clip lasts CUTSCENE_LENGTH; Show reports the cutscene as playing while this
        // Animation is playing.
        flight.clip = new AnimationClip { name = "flight", length = CUTSCENE_LENGTH };
        GameObject cs = Root("cutscene");
        cs.AddComponent<CSOpenCutscene>().cam = cam;
        // The camera wakes before the cutscene that holds a reference to it.
        Activate(cam, Root("input", typeof(InputManager)), Root("achievements", typeof(AchManager)), cs);
    }

    static void BuildMenu()
    {
        GameObject gui = GuiCamera();
        GameObject camera = Root("camera", typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        // A 180° turn about y makes the menu camera face -z.
        camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Child(camera, "Camera").AddComponent<Camera>();

        GameObject menuGui = Root("menu_gui");
        MenuGUI menu = menuGui.AddComponent<MenuGUI>();
        menu.backButton = Button(gui, menuGui, "Back", "OnBack", new Vector3(-300f, 170f, 500f));
        menu.prevButton = Button(gui, menuGui, "Prev", "OnPrev", new Vector3(-300f, 0f, 500f));
        menu.nextButton = Button(gui, menuGui, "Next", "OnNext", new Vector3(300f, 0f, 500f));
        menu.gamepadHintLevels = Child(menuGui, "hint_levels");
        menu.gamepadHintWorlds = Child(menuGui, "hint_worlds");
        // The back, prev and next buttons and both gamepad hints all start hidden.
        foreach (GameObject hidden in new[] { menu.backButton, menu.prevButton, menu.nextButton, menu.gamepadHintLevels, menu.gamepadHintWorlds })
            hidden.SetActive(false);

        GameObject cs = Root("world_complete");
        cs.AddComponent<CSCompleteWorld>().cam = camera.transform;
        // The MainMenuManager root is woken last, after the camera, GUI, input, resources,
        // achievements and world-complete roots.
        Activate(camera, menuGui, Root("input", typeof(InputManager)), Root("resources", typeof(ResourcesManager)),
            Root("achievements", typeof(AchManager)), cs, Root("menu", typeof(MainMenuManager)));
    }

    static GameObject GuiCamera()
    {
        GameObject go = Root("gui_camera");
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        // orthographicSize 200 shows 400 units top to bottom. Depth 1 renders it after cameras of
        // lower depth, so it draws over them.
        camera.orthographicSize = 200f;
        camera.depth = 1f;
        go.transform.position = GUI_CAMERA;
        Activate(go);
        return go;
    }

    /// <summary>
    /// A world: level anchors (each with three star anchors) under model/Levels, a sun, quality
    /// presets with Dark and Light looks, a faded renderer and a collider behind the levels.
    /// </summary>
    static GameObject World(int number, Material stuff)
    {
        GameObject go = Prefab("Prefabs/MenuNorm/w_" + number);
        BoxCollider box = go.AddComponent<BoxCollider>();
        // The 520×360 box sits 100 units to -z of the world's centre, behind the level anchors at
        // z = 0.
        box.center = new Vector3(0f, 0f, -100f);
        box.size = new Vector3(520f, 360f, 10f);
        MainMenuWorldItem world = go.AddComponent<MainMenuWorldItem>();
        world.modelTransfom = Child(go, "model").transform;
        GameObject levels = Child(world.modelTransfom.gameObject, "Levels");
        for (int i = 0; i < GameConstants.LEVELS_COUNT_ON_WORLD; i++)
        {
            GameObject anchor = Child(levels, "L" + (i + 1));
            // The anchors form a 5×5 grid, with the column from i % 5 and the row from i / 5. L1
            // (i = 0) lands at (-180, -110) and L25 (i = 24) at (180, 130).
            anchor.transform.localPosition = new Vector3((i % 5 - 2) * 90f, (i / 5 - 2) * 60f + 10f, 0f);
            for (int s = 1; s <= 3; s++)
                Child(anchor, anchor.name + "_S0" + s).transform.localPosition = new Vector3(s * 10f - 20f, 25f, 0f);
        }
        world.mainSun = Child(go, "sun");
        QualityHelper quality = Child(go, "quality").AddComponent<QualityHelper>();
        quality.presets = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Preset names come from HardwareLevel values 0 to 2, each with a Dark and a Light
            // child.
            quality.presets[i] = Child(quality.gameObject, ((HardwareLevel)i).ToString());
            Child(quality.presets[i], "Dark");
            Child(quality.presets[i], "Light");
        }
        world.qHelper = quality;
        MeshRenderer faded = Child(go, "stuff").AddComponent<MeshRenderer>();
        faded.sharedMaterial = stuff;
        world.fadeRenderrer = new[] { faded };
        return go;
    }

    static GameObject LevelItem()
    {
        GameObject go = Prefab("Prefabs/MenuNorm/level");
        // A 40×40×20 box receives taps on the level item.
        go.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 20f);
        MainMenuLevelItem item = go.AddComponent<MainMenuLevelItem>();
        item.levelInfo = Child(go, "info");
        item.textMesh = Text(item.levelInfo, "name");
        item.stateModels = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The three state models take their names from LevelState values 0 to 2 and all start
            // hidden.
            item.stateModels[i] = Child(go, ((LevelState)i).ToString());
            item.stateModels[i].SetActive(false);
        }
        item.anim = go.AddComponent<Animation>();
        item.anim.clip = new AnimationClip { name = "opened", length = 1f };
        item.starItemPrefab = Prefab("Prefabs/MenuNorm/star");
        return go;
    }

    static void RegisterPopups()
    {
        GameObject main = Popup(PopupTypes.MAIN_MENU, typeof(MainMenuPopup), "Play:OnPlay");
        main.GetComponent<MainMenuPopup>().fireflyButton = Child(main, "firefly");
        main.GetComponent<MainMenuPopup>().counterFF = Text(main, "energy");

        GameObject unlock = Popup(PopupTypes.UNLOCK, typeof(BuyPopup), "Buy:OnDonate", "Close:OnClose");
        unlock.GetComponent<BuyPopup>().title = Text(unlock, "title");
        unlock.GetComponent<BuyPopup>().buttonText = Text(unlock, "price");

        GameObject exit = Popup(PopupTypes.EXIT, typeof(ExitPopup), "OK:OnOK", "Cancel:OnCancel");
        exit.GetComponent<ExitPopup>().text = Text(exit, "text");

        // "facebook:" splits into "facebook" and an empty string, so that button has an empty
        // handler.
        GameObject complete = Popup(PopupTypes.COMPLETE, typeof(CompletePopup), "OK:OnOK", "facebook:", "twitter:");
        complete.GetComponent<CompletePopup>().titleLabel = Text(complete, "title");

        GameObject game = Popup(PopupTypes.COMPLETE_GAME, typeof(CompleteGamePopup), "OK:OnOK", "facebook:", "twitter:");
        game.GetComponent<CompleteGamePopup>().titleText = Text(game, "title");
        game.GetComponent<CompleteGamePopup>().messageText2 = Text(game, "message");
    }

    /// <summary>
    /// A popup prefab with buttons given as "Label:Handler", side by side below its middle.
    /// </summary>
    static GameObject Popup(PopupTypes type, Type popupType, params string[] buttons)
    {
        GameObject go = Prefab("Prefabs/Popups/" + type);
        go.AddComponent(popupType);
        for (int i = 0; i < buttons.Length; i++)
        {
            // Every entry needs a colon, since button[1] is read; with more than one colon the
            // extra parts are dropped.
            string[] button = buttons[i].Split(':');
            // The buttons are spaced 130 apart and centred on x = 0: three give -130, 0 and 130,
            // two give -65 and 65, one gives 0. All sit 80 below the popup's middle.
            Button(go, go, button[0], button[1], new Vector3((i - (buttons.Length - 1) / 2f) * 130f, -80f, 0f));
        }
        return go;
    }

    /// <summary>
    /// A GolButton under parent that sends handler to target when tapped.
    /// </summary>
    static GameObject Button(GameObject parent, GameObject target, string label, string handler, Vector3 localPosition)
    {
        GameObject go = Child(parent, label);
        go.transform.localPosition = localPosition;
        Child(go, "button_body");
        // The pressed-look child starts hidden, while the normal body stays shown.
        Child(go, "button_body_ON").SetActive(false);
        // Every button gets the same 120×50×10 tap box; callers such as the bud's Touch resize it.
        go.AddComponent<BoxCollider>().size = new Vector3(120f, 50f, 10f);
        GolButton button = go.AddComponent<GolButton>();
        button.target = target;
        // Only the release invokes a handler; nothing is sent on press.
        button.invokeOnDown = "";
        button.invokeOnUp = handler;
        return go;
    }

    static void Menu(string name, GameObject prefab)
    {
        EngineHost.RegisterResource("Prefabs/MenuLow/" + name, prefab);
    }

    static GameObject Prefab(string path)
    {
        return EngineHost.Prefab(path);
    }

    /// <summary>
    /// A scene object, built inactive so that its fields are set before it wakes.
    /// </summary>
    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }

    static void Activate(params GameObject[] roots)
    {
        // The roots wake in the order they are passed.
        foreach (GameObject go in roots)
            go.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the child keeps local zero and starts at its parent's
        // position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static TextMesh Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<TextMesh>();
    }
}
