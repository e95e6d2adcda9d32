using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The objects that bend, split, store and burn beams, each in a level built in code and switched
/// on whole. Beams go in the plane y = 30, from the player or from sources of the test that are
/// traced again on every new-beam event as the player's beam is; sinks show where they end.
/// </summary>
public class ObjectTests : GameTest
{
    class Sink : BeamReciever
    {
        public override LevelObjectTypes objectType { get { return LevelObjectTypes.UNKNOWN; } }
        protected override void PreConstructObject() { needShield = false; }
        public BeamObject beam { get { return _recievedBeams.FirstOrDefault(); } }
    }

    static Transform _level;

    /// <summary>
    /// The scene's holders, the shield prefab (flat, across the beams' plane), a camera above and
    /// the level's root, switched off until Play.
    /// </summary>
    static void Level()
    {
        GameObject shield = EngineHost.Prefab("Prefabs/BeamShield");
        shield.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
        shield.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        shield.AddComponent<BeamShield>();
        new GameObject("LevelDummyHolder").AddComponent<LevelDummyHolder>();
        new GameObject("InputManager").AddComponent<InputManager>();
        new GameObject("AchManager").AddComponent<AchManager>();
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 300f;
        camera.transform.position = new Vector3(100f, 500f, 0f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        _level = new GameObject("Level").transform;
        _level.gameObject.SetActive(false);
    }

    static void Play()
    {
        _level.gameObject.SetActive(true);
        EngineHost.Frame();
    }

    /// <summary>
    /// Puts the player at (x, z) facing direction, and has the beams traced again.
    /// </summary>
    static void Aim(float x, float z, Vector3 direction)
    {
        Transform player = (SingleScript<Player>.instance ?? Part<Player>("Player", x, z)).transform;
        player.position = new Vector3(x, 30f, z);
        player.rotation = Quaternion.LookRotation(direction);
        SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
        EngineHost.Frame();
    }

    static BeamObject Source(float z, Vector3 direction, BeamIntensity intensity, float x = 0f)
    {
        BeamObject beam = BeamObject.CreateBeam(intensity, BeamColor.WHITE, null);
        beam.SetOrigin(new Vector3(x, 30f, z));
        beam.SetDirection(direction);
        SingleScript<LevelDummyHolder>.instance.NewBeam_Event += beam.Act;
        beam.Act();
        return beam;
    }

    static T Part<T>(string name, float x, float z, Component parent = null, float yaw = 0f) where T : Component
    {
        return Point(name, x, z, parent, yaw).gameObject.AddComponent<T>();
    }

    static Transform Point(string name, float x, float z, Component parent, float yaw = 0f)
    {
        Transform point = new GameObject(name).transform;
        point.parent = parent != null ? parent.transform : _level;
        point.position = new Vector3(x, 30f, z);
        point.rotation = Quaternion.Euler(0f, yaw, 0f);
        return point;
    }

    static Transform Hit(BeamReciever reciever, string name, float x, float z, Vector3 size, float yaw = 0f, Component parent = null)
    {
        BoxCollider box = Part<BoxCollider>(name, x, z, parent ?? reciever, yaw);
        box.size = size;
        box.gameObject.AddComponent<BeamRecieverHolder>().reciever = reciever;
        return box.transform;
    }

    static Sink SinkAt(float x, float z)
    {
        Sink sink = Part<Sink>("Sink", x, z);
        Hit(sink, "body", x, z, Vector3.one * 20f);
        return sink;
    }

    static AnimationProxy Anim(Component parent, params string[] clips)
    {
        Animation animation = Build.Child(parent, "anim").AddComponent<Animation>();
        foreach (string clip in clips)
            animation.AddClip(new AnimationClip { length = 1f }, clip);
        return animation.gameObject.AddComponent<AnimationProxy>();
    }

    // A flat touch collider above the beams' plane.
    static ControlProxy Control(Component levelObject, ControlType caps)
    {
        BoxCollider touch = levelObject.gameObject.AddComponent<BoxCollider>();
        touch.center = new Vector3(0f, 20f, 0f);
        touch.size = new Vector3(80f, 1f, 80f);
        ControlProxy control = levelObject.gameObject.AddComponent<ControlProxy>();
        typeof(ControlProxy).GetField("_controlCaps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, caps);
        return control;
    }

    static void Touch(float x, float z, TouchPhase phase)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 50f, z));
        EngineHost.Touch(new Vector2(screen.x, screen.y), phase);
        EngineHost.Frame();
    }

    static void Tap(Component levelObject)
    {
        Touch(levelObject.transform.position.x, levelObject.transform.position.z, TouchPhase.Began);
        Touch(levelObject.transform.position.x, levelObject.transform.position.z, TouchPhase.Ended);
    }

    static Transform Glow(Component parent)
    {
        Transform glow = Build.Child(parent, "glow").transform;
        glow.localScale = new Vector3(0f, 0f, 1f);
        return glow;
    }

    static GameObject[] Variants(Component parent)
    {
        return Enumerable.Range(0, 3).Select(i => { GameObject go = Build.Child(parent, "variant"); go.SetActive(false); return go; }).ToArray();
    }

    static TextureMover Mover(Component parent)
    {
        TextureMover mover = Build.Child(parent, "uv").AddComponent<TextureMover>();
        mover.objects = new GameObject[0];
        return mover;
    }

    static int Beams()
    {
        return Object.FindObjectsOfType(typeof(BeamObject)).Length;
    }

    /// <summary>
    /// A fragment at x 100 with a glass face across the beams and, at z 40, a mirror facing -x+z.
    /// </summary>
    static FragmentObject Fragment()
    {
        FragmentObject fragment = Part<FragmentObject>("Fragment", 100f, 0f);
        Control(fragment, ControlType.STATIC);
        fragment.transparentColliderObject = Hit(fragment, "glass", 100f, 0f, new Vector3(0.5f, 20f, 20f)).gameObject;
        fragment.mirrorColliderObject = Hit(fragment, "mirror", 100f, 40f, new Vector3(20f, 20f, 1f), -45f).gameObject;
        fragment.animModel = Anim(fragment, "activation");
        fragment.animStatic = Anim(fragment, "StaticQuake");
        fragment.glow = Glow(fragment);
        return fragment;
    }

    [Fact]
    public void AFragmentMirrorsOnItsMirrorFaceAndPassesBeamsThroughItsGlassWhileItsGlowGrows()
    {
        Level();
        FragmentObject fragment = Fragment();
        Sink behind = SinkAt(200f, 0f);
        Sink mirrored = SinkAt(100f, 140f);
        Aim(0f, 0f, Vector3.right);
        Play();
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, fragment.objectState);
        Assert.NotNull(behind.beam);

        Aim(0f, 40f, Vector3.right);
        Assert.Null(behind.beam);
        Assert.True(mirrored.beam.direction == Vector3.forward);

        Aim(0f, 0f, Vector3.right);
        Assert.True(behind.beam != null && mirrored.beam == null);
        Assert.InRange(fragment.glow.localScale.x, 0.01f, 0.99f);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1f, fragment.glow.localScale.x);
        Assert.Equal(1, SaveManager.GetAchProgress("AchFRAGMENT"));
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ABeamOnTheBackOfTheMirrorLightsTheFragmentButIsNotMirrored()
    {
        Level();
        FragmentObject fragment = Fragment();
        Aim(200f, 40f, Vector3.left);
        Play();
        EngineHost.RunFor(2f);
        Assert.Equal(LevelObjectState.ACTIVATED, fragment.objectState);
        Assert.Equal(1, Beams());
        Assert.Empty(EngineHost.errors);
    }

    /// <summary>
    /// A glass at x 100 whose faces, both named "surface" and 10 apart, lie across the beams.
    /// </summary>
    static GlassObject Glass(GlassObject.GlassType type)
    {
        GlassObject glass = Part<GlassObject>("Glass", 100f, 0f, null, 90f);
        glass.type = type;
        glass.Colour = BeamColor.COLOR1;
        Control(glass, ControlType.STATIC);
        glass.animModel = Anim(glass, "activation");
        glass.animStatic = Anim(glass, "StaticQuake");
        glass.glow = Glow(glass);
        glass.crystalls = Variants(glass);
        glass.surface1 = Hit(glass, "surface", 95f, 0f, new Vector3(20f, 20f, 1f), -90f);
        glass.surface2 = Hit(glass, "surface", 105f, 0f, new Vector3(20f, 20f, 1f), 90f);
        return glass;
    }

    [Theory]
    [InlineData(GlassObject.GlassType.COLORED_GLASS, BeamColor.COLOR1, BeamIntensity.NORMAL, BeamType.NORMAL)]
    [InlineData(GlassObject.GlassType.LENS, BeamColor.WHITE, BeamIntensity.FAT, BeamType.NORMAL)]
    [InlineData(GlassObject.GlassType.ICE_LENS, BeamColor.WHITE, BeamIntensity.NORMAL, BeamType.ICE)]
    [InlineData(GlassObject.GlassType.DARK_LENS, BeamColor.WHITE, BeamIntensity.NORMAL, BeamType.DARK)]
    public void ALitGlassPassesTheBeamColouredFatOrReplacedBehindARaisedShield(GlassObject.GlassType type, BeamColor colour, BeamIntensity intensity, BeamType rayType)
    {
        Level();
        GlassObject glass = Glass(type);
        Sink sink = SinkAt(200f, 0f);
        Aim(0f, 0f, Vector3.right);
        Play();
        EngineHost.RunFor(1.3f);
        Assert.Equal(LevelObjectState.ACTIVATED, glass.objectState);
        Assert.Null(sink.beam);
        Assert.InRange(glass.glow.localScale.x, 0.01f, 0.99f);

        EngineHost.RunFor(0.5f);
        Assert.Equal(colour, sink.beam.Colour);
        Assert.Equal(intensity, sink.beam.Intensity);
        Assert.Equal(rayType, sink.beam.RayType);
        Assert.Equal(type == GlassObject.GlassType.COLORED_GLASS, glass.crystalls[(int)BeamColor.COLOR1].activeSelf);
        Assert.Equal(type == GlassObject.GlassType.COLORED_GLASS ? 0 : 1, SaveManager.GetAchProgress("Ach" + glass.objectType));

        // Other beams stop at the shield of a lens that replaces the beam.
        BeamObject other = Source(-100f, Vector3.forward, BeamIntensity.NORMAL, 100f);
        Assert.Equal(rayType != BeamType.NORMAL, other.currentHitInfo.collider != null);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ABeamThatWouldLeaveTheGlassPastItsEdgeDoesNotPass()
    {
        Level();
        GlassObject glass = Glass(GlassObject.GlassType.COLORED_GLASS);
        Vector3 slant = Quaternion.Euler(0f, -30f, 0f) * Vector3.right;
        Aim(80f, 0f, slant);
        Play();
        EngineHost.RunFor(2.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, glass.objectState);
        Assert.Equal(1, Beams());

        // The same slant nearer the middle leaves through the far face.
        Aim(80f, -8.4f, slant);
        EngineHost.RunFor(0.5f);
        Assert.Equal(2, Beams());
        Assert.Empty(EngineHost.errors);
    }

    /// <summary>
    /// A collector at x 100: its inputs, coloured eggs, 10 either side along z; its output along +x.
    /// </summary>
    static CollectorController Collector()
    {
        CollectorController collector = Part<CollectorController>("Collector", 100f, 0f);
        collector.glow = Glow(collector);
        collector.coloredEggs = true;
        collector.firstEggColour = BeamColor.COLOR1;
        collector.secondEggColour = collector.beamColor = BeamColor.COLOR2;
        collector.firstColors = Variants(collector);
        collector.secondColors = Variants(collector);
        collector.firstEdging = Variants(collector);
        collector.secondEdging = Variants(collector);
        collector.uvMuver = Mover(collector);
        collector.inputSurface1 = collector.firstEggPos = Hit(collector, "inputSurface1", 100f, -10f, Vector3.one * 4f);
        collector.inputSurface2 = collector.secondEggPos = Hit(collector, "inputSurface2", 100f, 10f, Vector3.one * 4f);
        collector.outputSurface = Point("output", 115f, 0f, collector);
        return collector;
    }

    [Fact]
    public void ACollectorCombinesTwoFatBeamsIntoOneFatBeamThatGoesWhenAnInputLeaves()
    {
        Level();
        CollectorController collector = Collector();
        Sink sink = SinkAt(200f, 0f);
        Play();
        BeamObject first = Source(-10f, Vector3.right, BeamIntensity.FAT);
        Source(10f, Vector3.right, BeamIntensity.FAT);
        EngineHost.RunFor(0.5f);
        Assert.Equal(BeamColor.COLOR2, sink.beam.Colour);
        Assert.Equal(BeamIntensity.FAT, sink.beam.Intensity);
        Assert.True(collector.firstEdging[(int)BeamColor.COLOR1].activeSelf && collector.secondEdging[(int)BeamColor.COLOR2].activeSelf);

        first.SetDirection(Vector3.left);
        first.Act();
        Assert.Null(sink.beam);
        Assert.False(collector.firstEdging[(int)BeamColor.COLOR1].activeSelf);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void OneInputGivesNoOutputAndAFatWithANormalInputGivesANormalOne()
    {
        Level();
        Collector();
        Sink sink = SinkAt(200f, 0f);
        Play();
        Source(-10f, Vector3.right, BeamIntensity.FAT);
        EngineHost.RunFor(2f);
        Assert.Null(sink.beam);

        Source(10f, Vector3.right, BeamIntensity.NORMAL);
        EngineHost.RunFor(0.5f);
        Assert.Equal(BeamIntensity.NORMAL, sink.beam.Intensity);
        Assert.Empty(EngineHost.errors);
    }

    static BurningObstacleObject Cloud()
    {
        BurningObstacleObject cloud = Part<BurningObstacleObject>("Cloud", 100f, 0f);
        cloud.coloredGo = Variants(cloud);
        cloud.fakeObject = Build.Child(cloud, "fake");
        cloud.burnParticles = Build.Child(cloud, "burn").AddComponent<ParticleSystem>();
        Hit(cloud, "part1", 100f, 0f, Vector3.one * 10f);
        Hit(cloud, "part2", 120f, 0f, Vector3.one * 10f);
        return cloud;
    }

    [Fact]
    public void AFatBeamBurnsTheCloudPartByPartAndCountsTheCloudOnce()
    {
        Level();
        BurningObstacleObject cloud = Cloud();
        Sink sink = SinkAt(200f, 0f);
        Play();
        Source(0f, Vector3.right, BeamIntensity.FAT);
        Assert.True(cloud.transform.Find("part1").gameObject.activeSelf && cloud.burnParticles.isPlaying);

        EngineHost.RunFor(0.5f);
        Assert.Empty(cloud.GetComponentsInChildren<BeamRecieverHolder>());
        Assert.NotNull(sink.beam);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCloudlet"));
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ANormalBeamDoesNotBurnTheCloud()
    {
        Level();
        BurningObstacleObject cloud = Cloud();
        Sink sink = SinkAt(200f, 0f);
        Play();
        Source(0f, Vector3.right, BeamIntensity.NORMAL);
        EngineHost.RunFor(1f);
        Assert.Equal(2, cloud.GetComponentsInChildren<BeamRecieverHolder>().Length);
        Assert.Null(sink.beam);
        Assert.Equal(0, SaveManager.GetAchProgress("AchCloudlet"));
        Assert.Empty(EngineHost.errors);
    }

    /// <summary>
    /// A crystal at x 100: its activation collider a cube turned 45 degrees, its prism collider a
    /// cube; the prism's outputs leave at x 115, turned 45 degrees to either side.
    /// </summary>
    static CrystalObject Crystal()
    {
        CrystalObject crystal = Part<CrystalObject>("Crystal", 100f, 0f);
        Control(crystal, ControlType.STATIC);
        crystal.availableModes = new[] { CrystalObject.CrystalMode.TRANSPARENT, CrystalObject.CrystalMode.MIRROR, CrystalObject.CrystalMode.PRISM };
        crystal.animModel = Anim(crystal, "activation");
        crystal.animStatic = Anim(crystal, "StaticQuake");
        crystal.activationCollider = Hit(crystal, "crystal1_collider", 100f, 0f, Vector3.one * 20f, 45f);
        GameObject prism = Build.Child(crystal, "prism");
        Hit(crystal, "crystal1_collider_prism1", 100f, 0f, Vector3.one * 20f, 0f, prism.transform);
        crystal.prismModeModel.Add(prism);
        crystal.surface1 = Point("surface1", 115f, 0f, crystal);
        crystal.surface2 = Point("surface2", 115f, 0f, crystal, -45f);
        crystal.prismHeadPoint = Point("head", 115f, 0f, crystal, 45f);
        return crystal;
    }

    [Fact]
    public void ATapOnTheLitCrystalCyclesItThroughPassingMirroringAndSplittingTheBeam()
    {
        Level();
        CrystalObject crystal = Crystal();
        Sink behind = SinkAt(200f, 5f);
        Sink mirrored = SinkAt(91f, 100f);
        Sink left = SinkAt(200f, 85f);
        Sink right = SinkAt(200f, -85f);
        Aim(0f, 5f, Vector3.right);
        Play();
        Assert.NotNull(behind.beam);
        Tap(crystal);
        Assert.NotNull(behind.beam);

        EngineHost.RunFor(1.5f);
        Tap(crystal);
        Assert.True(crystal.animStatic.GetComponent<Animation>().IsPlaying("StaticQuake"));
        Assert.Null(behind.beam);
        Assert.True(mirrored.beam.direction == Vector3.forward);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCRYSTAL"));

        Tap(crystal);
        EngineHost.Frame();
        Assert.Null(mirrored.beam);
        Assert.True(crystal.isProcessingNow && left.beam != null && right.beam != null);
        BeamObject other = Source(-200f, Vector3.forward, BeamIntensity.NORMAL, 100f);
        Assert.NotNull(other.currentHitInfo.collider.GetComponent<BeamShield>());
        other.SetDirection(Vector3.back);

        Tap(crystal);
        Assert.True(behind.beam != null && left.beam == null && right.beam == null);
        Assert.Empty(crystal.GetComponentsInChildren<BeamShield>());
        Assert.Equal(3, Beams());
        Assert.Empty(EngineHost.errors);
    }

    static HoarderObject Hoarder()
    {
        HoarderObject hoarder = Part<HoarderObject>("Hoarder", 100f, 0f);
        Control(hoarder, ControlType.STATIC);
        Hit(hoarder, "body", 100f, 0f, Vector3.one * 20f);
        hoarder.outputPimple = Point("pimple", 100f, 15f, hoarder);
        hoarder.animModel = Anim(hoarder, "activation", "charge");
        hoarder.animStatic = Anim(hoarder, "StaticQuake");
        hoarder.uvMover = Mover(hoarder);
        hoarder.indicators = Variants(hoarder);
        hoarder.particleSystem = Build.Child(hoarder, "particles").AddComponent<ParticleSystem>();
        return hoarder;
    }

    [Fact]
    public void AHoarderChargedFullShootsOnTapAndItsShotFadesWhileTheChargeLeaksWithoutBeams()
    {
        Level();
        HoarderObject hoarder = Hoarder();
        Sink sink = SinkAt(100f, 100f);
        Aim(0f, 0f, Vector3.right);
        Play();
        EngineHost.RunFor(1.8f);
        Assert.Equal(LevelObjectState.ACTIVATED, hoarder.objectState);

        // Half a charge leaks away, so half a charge more is not enough to shoot.
        Aim(0f, 0f, Vector3.left);
        EngineHost.RunFor(3f);
        Aim(0f, 0f, Vector3.right);
        EngineHost.RunFor(0.5f);
        Tap(hoarder);
        Assert.Null(sink.beam);

        EngineHost.RunFor(1f);
        Tap(hoarder);
        Assert.Equal(BeamColor.WHITE, sink.beam.Colour);
        Assert.Equal(1, SaveManager.GetAchProgress("AchHOARDER"));

        Aim(0f, 0f, Vector3.left);
        EngineHost.RunFor(5f);
        Assert.NotNull(sink.beam);
        EngineHost.RunFor(6f);
        Assert.Null(sink.beam);
        Assert.Empty(EngineHost.errors);
    }

    static bool HaloAt(Vector3 point)
    {
        return Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Any(f => f.name.StartsWith("RenderNode") && f.mesh.vertexCount == 4
            && Vector3.Distance(f.transform.position + f.mesh.vertices.Aggregate((a, b) => a + b) / 4f, point) < 0.01f);
    }

    [Fact]
    public void ALitConstructionActivatesTheObjectsOnItWhoseHalosFollowItsTurn()
    {
        Level();
        ConstructionObject construction = Part<ConstructionObject>("Construction", 100f, -20f);
        Control(construction, ControlType.ROTATING).rotateTarget = construction.transform;
        construction.anim = Anim(construction, "activation");
        construction.models = new GameObject[0];
        FragmentObject fragment = Fragment();
        fragment.transform.parent = construction.transform;
        fragment.gameObject.tag = "LevelObject";
        BeamRecieverHolder glass = fragment.transparentColliderObject.GetComponent<BeamRecieverHolder>();
        glass.reciever = construction;
        Sink sink = SinkAt(200f, 0f);
        Aim(0f, 0f, Vector3.right);
        Play();

        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, construction.objectState);
        Assert.Same(fragment, glass.reciever);
        Assert.Null(sink.beam);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, fragment.objectState);
        Assert.NotNull(sink.beam);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCONSTRUCTION"));
        Assert.True(HaloAt(fragment.transform.position));

        // A quarter turn takes the fragment round to the construction's -x side, its halo with it.
        Touch(130f, -20f, TouchPhase.Began);
        Touch(100f, 10f, TouchPhase.Moved);
        Touch(100f, 10f, TouchPhase.Moved);
        Touch(100f, 10f, TouchPhase.Ended);
        Assert.True(Vector3.Distance(fragment.transform.position, new Vector3(80f, 30f, -20f)) < 0.01f);
        Assert.True(HaloAt(fragment.transform.position));
        Assert.Empty(EngineHost.errors);
    }
}
