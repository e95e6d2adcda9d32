/*
 * Builds the GameScene contents and the single level prefab that every level path gives, using the
 * helpers from the other part of Scenes. BuildGame makes its roots inactive, wires the skip button
 * and the hidden background into LevelDummyHolder, and wakes them all at the end. RegisterLevel
 * builds the shield and the level, fills each level object's fields with child anchors, animation
 * proxies and beam-catching boxes, registers that one prefab under every world and level name,
 * then adds the win and pause popups. Part, Anim and Hit are the small builders those steps share.
 */
using UnityEngine;

/// <summary>
/// The level scene and a small level that stands for every level: the player's beam goes along +x
/// at height 30 through a star and a fragment onto the bud. A camera looks down on the level; the
/// popups and the pause button lie before the GUI camera.
/// </summary>
public static partial class Scenes
{
    static void BuildGame()
    {
        // The GUI camera is made and woken first and is returned, so that the skip button can be
        // parented under it.
        GameObject gui = GuiCamera();
        GameObject camera = Root("camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        camera.GetComponent<Camera>().orthographicSize = 150f;
        // At x = 100 the camera sits midway between the player at x = 0 and the bud at x = 200. It
        // is 500 units up and looks down with world +z as screen up, so orthographicSize 150 spans
        // z from -150 to 150.
        camera.transform.position = new Vector3(100f, 500f, 0f);
        camera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);

        GameObject holder = Root("LevelDummyHolder");
        LevelDummyHolder dummies = holder.AddComponent<LevelDummyHolder>();
        // The button sits under the GUI camera but sends SkipEffects to the holder; its local z of
        // 500 puts it 500 units ahead of that camera. It stays hidden until something turns it on.
        dummies.skipHelper = Button(gui, holder, "Skip", "SkipEffects", new Vector3(300f, -150f, 500f));
        dummies.skipHelper.SetActive(false);
        dummies.back2 = Child(holder, "back2").AddComponent<MeshRenderer>();
        dummies.back2.sharedMaterial = new Material(Shader.Find("Unlit"));
        dummies.BackgroundPlane2 = dummies.back2.transform;
        dummies.BackgroundPlane2.gameObject.SetActive(false);

        GameObject hud = Root("GameGUI", typeof(GameGUI));
        // The hud root sits at the origin, so the local position is also the world one: (0, 440,
        // -500) + (300, 170, 500) gives (300, 610, 0), in front of the GUI camera.
        Button(hud, hud, "Pause", "OnPause", GUI_CAMERA + new Vector3(300f, 170f, 500f));
        // Activate wakes the roots in argument order, so GameManager comes after the camera,
        // holder, hud, input and achievements roots.
        Activate(camera, holder, hud, Root("input", typeof(InputManager)), Root("achievements", typeof(AchManager)),
            Root("game", typeof(GameManager)));
    }

    static void RegisterLevel()
    {
        GameObject shield = Prefab("Prefabs/BeamShield");
        shield.AddComponent<BoxCollider>();
        shield.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        shield.AddComponent<BeamShield>();

        GameObject level = Prefab("Prefabs/Levels/Level_0_0");
        Player player = Part<Player>(level, "Player", new Vector3(0f, 30f, 0f));
        // Turned to face +x, so the player points along the line through the star at x = 50.
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);
        player.animModel = Anim(player.gameObject, "idle", "look", "win");
        // These names match the clips that Anim added to the player's animation.
        player.clips = new[] { "idle", "look", "win" };

        StarController star = Part<StarController>(level, "Star", new Vector3(50f, 30f, 0f));
        star.gameObject.AddComponent<SphereCollider>().radius = 5f;
        star.animModel = Anim(star.gameObject, "active");
        star.haloProxy = star.gameObject.AddComponent<HaloProxy>();
        // Both particle children sit at the star's own position.
        star.placeParticles = Part<ParticleSystem>(star.gameObject, "place", star.transform.position);
        star.tracerParticles = Part<ParticleSystem>(star.gameObject, "tracer", star.transform.position);

        FragmentObject fragment = Part<FragmentObject>(level, "Fragment", new Vector3(100f, 30f, 0f));
        fragment.gameObject.AddComponent<ControlProxy>();
        // The glass box is 0.5 thick along x and 20 by 20 across, at the fragment's centre, so a
        // beam running along x crosses it. The mirror box sits at z = 60, away from that line.
        fragment.transparentColliderObject = Hit(fragment, "glass", fragment.transform.position, new Vector3(0.5f, 20f, 20f));
        fragment.mirrorColliderObject = Hit(fragment, "mirror", new Vector3(100f, 30f, 60f), Vector3.one);
        fragment.animModel = Anim(fragment.gameObject, "activation");
        fragment.animStatic = Anim(fragment.gameObject, "StaticQuake");
        fragment.glow = Child(fragment.gameObject, "glow").transform;

        BudObject bud = Part<BudObject>(level, "Bud", new Vector3(200f, 30f, 0f));
        // The 20-unit cube at the bud's centre takes the beam; its object is not kept.
        Hit(bud, "body", bud.transform.position, new Vector3(20f, 20f, 20f));
        // Tapped from above, over the body that takes the beam.
        Button(bud.gameObject, bud.gameObject, "Touch", "OnTouch", new Vector3(0f, 15f, 0f)).GetComponent<BoxCollider>().size = new Vector3(30f, 1f, 30f);
        bud.finalParams = new HaloProxyParams { fullSize = 300f };
        bud.animModel = Anim(bud.gameObject, "activate", "final");
        // This is a second Anim call on the bud, so the bud has two children both named anim.
        bud.animModelGlow = Anim(bud.gameObject, "born", "grow");
        bud.starPlaces = new Transform[3];
        bud.budStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The three places lie at x = 180, 200 and 220, 40 units to -z of the bud, at the
            // beam's height.
            bud.starPlaces[i] = Part<Transform>(bud.gameObject, "place" + i, new Vector3(180f + 20f * i, 30f, -40f));
            bud.budStars[i] = Child(bud.gameObject, "budStar" + i);
        }
        bud.waveParts = new[] { Part<ParticleSystem>(bud.gameObject, "wave", bud.transform.position) };

        // All 6 × 25 = 150 level names map to this same prefab object.
        for (int w = 0; w < GameConstants.WORLDS_COUNT; w++)
            for (int l = 0; l < GameConstants.LEVELS_COUNT_ON_WORLD; l++)
                EngineHost.RegisterResource("Prefabs/Levels/" + ValuesConverter.LevelName(w, l), level);

        GameObject win = Popup(PopupTypes.WIN, typeof(WinPopup), "Menu:OnMenu");
        WinPopup winPopup = win.GetComponent<WinPopup>();
        winPopup.titleText = Text(win, "title");
        // Program counts how many of these three children are active to report the stars that were
        // shown.
        winPopup.stars = new[] { Child(win, "star1"), Child(win, "star2"), Child(win, "star3") };
        winPopup.splash = Child(win, "splash").AddComponent<ParticleSystem>();
        // Three buttons are laid out at x = -130, 0 and 130.
        Popup(PopupTypes.PAUSE, typeof(PausePopup), "Resume:OnResume", "Menu:OnMenu", "Restart:OnRestart");
    }

    /// <summary>
    /// Part makes a new child at the given world position and returns its T, adding T only when the
    /// child lacks one. For Transform the child already has one, so Part just gives an anchor.
    /// </summary>
    static T Part<T>(GameObject parent, string name, Vector3 position) where T : Component
    {
        GameObject go = Child(parent, name);
        go.transform.position = position;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static AnimationProxy Anim(GameObject parent, params string[] clips)
    {
        // Every call adds its own child named anim. Each clip lasts one second and is stored under
        // its own name.
        GameObject go = Child(parent, "anim");
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
            animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
        return go.AddComponent<AnimationProxy>();
    }

    /// <summary>
    /// A box that hands the beams it takes to the receiver above it.
    /// </summary>
    static GameObject Hit(BeamReciever reciever, string name, Vector3 position, Vector3 size)
    {
        BoxCollider box = Part<BoxCollider>(reciever.gameObject, name, position);
        box.size = size;
        // The holder on the box's object points back at the receiver, which links the hit to the
        // object that owns it.
        box.gameObject.AddComponent<BeamRecieverHolder>().reciever = reciever;
        return box.gameObject;
    }
}
