using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// A receiver that records what the beams and its activation tell it, with the beam count it
    /// had then.
    /// </summary>
    class Probe : BeamReciever
    {
        public List<string> calls = new List<string>();
        public bool reflect;
        public override LevelObjectTypes objectType { get { return LevelObjectTypes.UNKNOWN; } }
        protected override void PreConstructObject() { needShield = false; }
        public override void StartBeam(BeamObject beam)
        {
            calls.Add("Start" + _recievedBeams.Count);
            if (!reflect) return;
            beam.SetRelations(beam.CreateCopy(this));
            beam.reflection.SetOrigin(beam.currentHitInfo.point + beam.direction * 2f);
            beam.reflection.SetDirection(beam.direction);
            beam.reflection.Act();
        }
        public override void ProcessBeam(BeamObject beam) { calls.Add("Process" + _recievedBeams.Count); }
        public override void ReleaseBeam(BeamObject beam) { calls.Add("Release" + _recievedBeams.Count); }
        protected override void OnStartActivation() { calls.Add("OnStart"); }
        protected override void OnBreakActivation() { calls.Add("OnBreak"); }
        public override void OnActivateFirst() { calls.Add("OnFirst"); }
        public override void OnActivate() { calls.Add("OnActivate"); }
    }

    static T Part<T>(Component parent, string name, Vector3 position) where T : Component
    {
        GameObject go = Build.Child(parent, name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    static AnimationProxy Anim(Component parent, params string[] clips)
    {
        GameObject go = Build.Child(parent, "anim");
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
            animation.AddClip(new AnimationClip { length = 1f }, clip);
        return go.AddComponent<AnimationProxy>();
    }

    static BoxCollider Hit(Component parent, string name, Vector3 position, Vector3 size, BeamReciever reciever)
    {
        BoxCollider box = Part<BoxCollider>(parent, name, position);
        box.size = size;
        box.gameObject.AddComponent<BeamRecieverHolder>().reciever = reciever;
        return box;
    }

    static Renderer Plane(Component parent, string name)
    {
        Renderer plane = Build.Child(parent, name).AddComponent<MeshRenderer>();
        plane.sharedMaterial = new Material(Shader.Find("Unlit"));
        return plane;
    }

    /// <summary>
    /// Level 1 of world 1: the player's beam goes along +x through a star and a fragment onto the
    /// bud; the game scene, its loader, the menu scene and the popups the level opens.
    /// </summary>
    static void BuildLevel()
    {
        GameObject shield = EngineHost.Prefab("Prefabs/BeamShield");
        shield.AddComponent<BoxCollider>();
        shield.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        shield.AddComponent<BeamShield>();

        Transform level = EngineHost.Prefab("Prefabs/Levels/Level_0_0").transform;
        Player player = Part<Player>(level, "Player", new Vector3(0f, 30f, 0f));
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);
        player.animModel = Anim(player, "idle", "look", "win");
        player.clips = new[] { "idle", "look", "win" };

        StarController star = Part<StarController>(level, "Star", new Vector3(50f, 30f, 0f));
        star.gameObject.AddComponent<SphereCollider>().radius = 5f;
        star.animModel = Anim(star, "active");
        star.haloProxy = star.gameObject.AddComponent<HaloProxy>();
        star.placeParticles = Part<ParticleSystem>(star, "place", star.transform.position);
        star.tracerParticles = Part<ParticleSystem>(star, "tracer", star.transform.position);

        FragmentObject fragment = Part<FragmentObject>(level, "Fragment", new Vector3(100f, 30f, 0f));
        fragment.gameObject.AddComponent<ControlProxy>();
        fragment.transparentColliderObject = Hit(fragment, "glass", fragment.transform.position, new Vector3(0.5f, 20f, 20f), fragment).gameObject;
        fragment.mirrorColliderObject = Hit(fragment, "mirror", new Vector3(100f, 30f, 60f), Vector3.one, fragment).gameObject;
        fragment.animModel = Anim(fragment, "activation");
        fragment.animStatic = Anim(fragment, "StaticQuake");
        fragment.glow = Build.Child(fragment, "glow").transform;

        BudObject bud = Part<BudObject>(level, "Bud", new Vector3(200f, 30f, 0f));
        Hit(bud, "body", bud.transform.position, new Vector3(20f, 20f, 20f), bud);
        Build.Button(bud, "OnTouch");
        bud.finalParams = new HaloProxyParams { fullSize = 300f };
        bud.animModel = Anim(bud, "activate", "final");
        bud.animModelGlow = Anim(bud, "born", "grow");
        bud.starPlaces = new Transform[3];
        bud.budStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            bud.starPlaces[i] = Build.Child(bud, "place" + i).transform;
            bud.starPlaces[i].position = new Vector3(180f + 20f * i, 30f, -40f);
            bud.budStars[i] = Build.Child(bud, "budStar" + i);
        }
        bud.waveParts = new[] { Part<ParticleSystem>(bud, "wave", bud.transform.position) };

        WinPopup win = Build.Popup<WinPopup>(PopupTypes.WIN);
        win.titleText = Build.Text(win, "title");
        win.stars = new[] { Build.Child(win, "star0"), Build.Child(win, "star1"), Build.Child(win, "star2") };
        win.splash = Build.Child(win, "splash").AddComponent<ParticleSystem>();
        Build.Button(win, "OnMenu");
        PausePopup pause = Build.Popup<PausePopup>(PopupTypes.PAUSE);
        Build.Button(pause, "OnResume");
        Build.Button(pause, "OnMenu");
        Build.Button(pause, "OnRestart");

        EngineHost.RegisterScene("GameScene", () =>
        {
            LevelDummyHolder holder = new GameObject("LevelDummyHolder").AddComponent<LevelDummyHolder>();
            holder.skipHelper = Build.Button(holder, "SkipEffects").gameObject;
            holder.skipHelper.SetActive(false);
            holder.back2 = Plane(holder, "back2");
            holder.BackgroundPlane2 = holder.back2.transform;
            holder.BackgroundPlane2.gameObject.SetActive(false);
            Build.Button(new GameObject("GameGUI").AddComponent<GameGUI>(), "OnPause");
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("AchManager").AddComponent<AchManager>();
            new GameObject("GameManager").AddComponent<GameManager>();
        });
        EngineHost.RegisterScene("SceneLoader", () =>
        {
            GameObject go = new GameObject("loader");
            go.SetActive(false);
            SceneLoader loader = go.AddComponent<SceneLoader>();
            loader.loadingText = Build.Text(loader, "text");
            loader.loadingPlane = Build.Child(loader, "plane");
            go.SetActive(true);
        });
        EngineHost.RegisterScene("MenuScene", () => new GameObject("menu"));
    }

    static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    static void Tap(Component target, string handler)
    {
        foreach (GolButton button in target.GetComponentsInChildren<GolButton>())
            if (button.invokeOnUp == handler) Build.Tap(button);
    }

    [Fact]
    public void TheBeamLightsTheBudWhoseTapFliesTheStarsAndSavesTheWin()
    {
        BuildLevel();
        EngineHost.LoadScene("GameScene");
        BudObject bud = Find<BudObject>();
        GameGUI gui = Find<GameGUI>();
        EngineHost.Frame();
        Tap(bud, "OnTouch");
        Assert.False(PopupManager.instance.isPopup);
        Assert.NotEqual(LevelState.COMPLETED, SaveManager.GetLevelCompleteness(0, 0));

        // The fragment lights, passes the beam on, and the bud lights in turn.
        EngineHost.RunFor(3f);
        Assert.Equal(LevelObjectState.ACTIVATED, Find<FragmentObject>().objectState);
        Assert.Equal(LevelObjectState.ACTIVATED, bud.objectState);
        Assert.Equal(1, StarsManager.StarsCount);
        Assert.True(bud.budStars[0].activeSelf && !bud.budStars[1].activeSelf);

        Tap(bud, "OnTouch");
        Assert.False(gui.gameObject.activeSelf);
        Assert.Equal(LevelState.COMPLETED, SaveManager.GetLevelCompleteness(0, 0));
        Assert.Equal(1, SaveManager.GetStarsForLevel(0, 0));
        Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(0, 1));
        EngineHost.RunFor(3f);
        StarController star = StarsManager.GetStar(0);
        Assert.Equal(bud.starPlaces[0].position, star.transform.position);
        WinPopup win = Assert.IsType<WinPopup>(PopupManager.instance.currentPopup);
        Assert.True(win.stars[0].activeSelf && !win.stars[1].activeSelf);
        Assert.Equal("Level 1", win.titleText.text);

        Tap(win, "OnMenu");
        EngineHost.RunFor(1f);
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void SkipOpensTheWinPopupBeforeTheStarsLand()
    {
        BuildLevel();
        EngineHost.LoadScene("GameScene");
        BudObject bud = Find<BudObject>();
        EngineHost.RunFor(3f);
        Tap(bud, "OnTouch");
        GameObject skip = SingleScript<LevelDummyHolder>.instance.skipHelper;
        Assert.True(skip.activeSelf);
        EngineHost.Frame();
        Tap(skip.transform.parent, "SkipEffects");
        WinPopup win = Assert.IsType<WinPopup>(PopupManager.instance.currentPopup);
        Assert.False(skip.activeSelf || win.stars[0].activeSelf);
        EngineHost.RunFor(3f);
        Assert.Same(win, PopupManager.instance.currentPopup);
        Assert.True(win.stars[0].activeSelf);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void AWinThatFillsItsWorldHasTheMenuCompleteItAndAReplayOfItsLastLevelMoveOn()
    {
        BuildLevel();
        EngineHost.RegisterResource("Prefabs/Levels/Level_0_24", Resources.Load("Prefabs/Levels/Level_0_0"));
        for (int level = 0; level < 24; level++)
            SaveManager.SaveLevelCompleteness(0, level, LevelState.COMPLETED);
        for (int play = 0; play < 2; play++)
        {
            PlayerProfile.instance.SetCurrentLevel(0, 24);
            EngineHost.LoadScene("GameScene");
            EngineHost.RunFor(3f);
            Tap(Find<BudObject>(), "OnTouch");
            Assert.Equal(play == 0 ? OpenWorld.MOVE_N_OPEN : OpenWorld.JUST_MOVE, CSCompleteWorld.worldCompleted);
        }
        Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(1, 0));
        Assert.Contains(AchManager.instance.doneAchievements, a => a.name == "AchWorldCompleted0");
    }

    [Fact]
    public void PauseHaltsTheLevelAndResumesRestartsOrLeavesIt()
    {
        BuildLevel();
        EngineHost.LoadScene("GameScene");
        GameGUI gui = Find<GameGUI>();
        EngineHost.RunFor(0.5f);
        Tap(gui, "OnPause");
        PausePopup pause = Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
        Assert.False(gui.gameObject.activeSelf);
        EngineHost.RunFor(3f);
        Assert.Equal(LevelObjectState.INACTIVE, Find<FragmentObject>().objectState);

        Tap(pause, "OnResume");
        Assert.True(gui.gameObject.activeSelf);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, Find<FragmentObject>().objectState);

        Tap(gui, "OnPause");
        Tap(PopupManager.instance.currentPopup, "OnRestart");
        EngineHost.RunFor(1f);
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Equal(LevelObjectState.INACTIVE, Find<FragmentObject>().objectState);
        Assert.Equal(2, SaveManager.GetLevelLaunchAmount(PlayerProfile.currentLevel));

        Tap(Find<GameGUI>(), "OnPause");
        Tap(PopupManager.instance.currentPopup, "OnMenu");
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFor(1f);
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.Empty(EngineHost.errors);
    }

    static Probe Target(string name, float x)
    {
        Probe probe = new GameObject(name).AddComponent<Probe>();
        probe.transform.position = new Vector3(x, 0f, 0f);
        probe.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 10f);
        probe.gameObject.AddComponent<BeamRecieverHolder>().reciever = probe;
        return probe;
    }

    static BeamObject Beam(Vector3 direction)
    {
        BeamObject beam = BeamObject.CreateBeam(BeamIntensity.NORMAL, BeamColor.COLOR1, null);
        beam.SetDirection(direction);
        beam.Act();
        return beam;
    }

    [Fact]
    public void AReceiverHasTheBeamFromStartToReleaseAndADestroyedBeamReleasesItsChain()
    {
        new GameObject("holder").AddComponent<LevelDummyHolder>();
        Probe first = Target("first", 10f);
        Probe second = Target("second", 20f);
        BeamObject beam = Beam(Vector3.right);
        Assert.True(beam.hasTargetChanged);
        Assert.Same(first, beam.targetObject);
        beam.Act();
        Assert.False(beam.hasTargetChanged);
        beam.SetDirection(Vector3.left);
        beam.Act();
        Assert.Null(beam.targetObject);
        Assert.Equal(new[] { "OnStart", "Start1", "Process1", "Release0", "OnBreak" }, first.calls);
        Assert.Equal(Vector3.zero, beam.currentHitInfo.point);

        first.calls.Clear();
        first.reflect = true;
        beam.SetDirection(Vector3.right);
        beam.Act();
        BeamObject reflection = beam.reflection;
        Assert.Same(beam, reflection.sourceBeam);
        Assert.Same(second, reflection.targetObject);
        Assert.Equal(Color.yellow, reflection.GetComponent<Renderer>().material.color);
        beam.DestroySelf();
        EngineHost.Frame();
        Assert.True(beam == null && reflection == null);
        Assert.Equal(new[] { "OnStart", "Start1", "Release0", "OnBreak" }, first.calls);
        Assert.Equal(new[] { "OnStart", "Start1", "Release0", "OnBreak" }, second.calls);
    }

    [Fact]
    public void AnActivationCompletesWhenTheHaloIsFullAndBreaksWhenTheBeamLeavesEarlier()
    {
        new GameObject("holder").AddComponent<LevelDummyHolder>();
        Probe probe = Target("probe", 10f);
        BeamObject beam = Beam(Vector3.right);
        EngineHost.RunFor(0.5f);
        beam.SetDirection(Vector3.left);
        beam.Act();
        EngineHost.RunFor(2f);
        Assert.Equal(LevelObjectState.INACTIVE, probe.objectState);

        for (int i = 0; i < 2; i++)
        {
            beam.SetDirection(Vector3.right);
            beam.Act();
            EngineHost.RunFor(1.5f);
            beam.SetDirection(Vector3.left);
            beam.Act();
        }
        Assert.Equal(LevelObjectState.ACTIVATED, probe.objectState);
        Assert.Equal(new[] { "OnStart", "Start1", "Release0", "OnBreak", "OnStart", "Start1", "OnFirst", "OnActivate",
            "Release0", "OnBreak", "OnStart", "Start1", "OnActivate", "Release0", "OnBreak" }, probe.calls);
    }
}
