/*
 * Exercises the beam-handling level objects: fragment, glass, collector, cloud, crystal, hoarder
 * and construction. Each is placed with Kit and Build helpers, beams are aimed at it, engine time
 * is advanced, and the test reads what the probe receivers took. Beams come either from Kit.Aim or
 * from Source, which hooks a beam onto the level's new-beam event so that it re-traces whenever
 * the scene changes. The helpers give each object the child colliders, points and variant arrays
 * its fields need. The tests then check object states, beam counts, glow scales and achievement
 * progress stored in SaveManager.
 */
using UnityEngine;
using Xunit;

public class ObjectTests : GameTest
{
    // Traced again on every new-beam event, as the player's beam is.
    static BeamObject Source(float z, Vector3 direction, BeamIntensity intensity, float x = 0f)
    {
        // Origin is set at y 30 like the other parts. The beam is traced once at once, so a caller
        // can read currentHitInfo straight away, and it stays subscribed for the whole test.
        BeamObject beam = BeamObject.CreateBeam(intensity, BeamColor.WHITE, null);
        beam.SetOrigin(new Vector3(x, 30f, z));
        beam.SetDirection(direction);
        LevelDummyHolder.instance.NewBeam_Event += beam.Act;
        beam.Act();
        return beam;
    }

    // A receiver that shows the beam it takes.
    static Probe SinkAt(float x, float z)
    {
        // The 20-unit cube collider named body is what beams strike; sink.beam is null when
        // nothing arrives.
        Probe sink = Kit.Part<Probe>("Probe", x, z);
        Kit.Hit(sink, "body", x, z, Vector3.one * 20f);
        return sink;
    }

    static void Tap(Component levelObject)
    {
        // A drag with a single point, 20 units above the object, which acts as a tap on it.
        Build.Drag(levelObject.transform.position + new Vector3(0f, 20f, 0f));
    }

    static int Beams()
    {
        // Counts every live BeamObject, including beams spawned by level objects, so it shows how
        // many beams the objects emitted.
        return Object.FindObjectsOfType(typeof(BeamObject)).Length;
    }

    [Fact]
    public void AFragmentMirrorsOnItsMirrorFaceAndPassesBeamsThroughItsGlassWhileItsGlowGrows()
    {
        Kit.Begin();
        FragmentObject fragment = Kit.Fragment(ControlType.STATIC);
        Probe behind = SinkAt(200f, 0f);
        Probe mirrored = SinkAt(100f, 140f);
        // A beam on the back of the mirror lights it but is not mirrored.
        Kit.Aim(200f, 40f, Vector3.left);
        Kit.Play();
        EngineHost.RunFor(1.5f);
        // ACTIVATED with only the aimed beam alive shows that the hit on the back face lit the
        // fragment without emitting a beam.
        Assert.Equal((LevelObjectState.ACTIVATED, 1), (fragment.objectState, Beams()));

        // The beam moves along z 40 toward +x, strikes the mirror face and leaves along +z toward
        // the probe at z 140.
        Kit.Aim(0f, 40f, Vector3.right);
        Assert.Null(behind.beam);
        Assert.True(mirrored.beam.direction == Vector3.forward);

        // Along z 0 the beam goes through the glass to the probe at x 200. The glow is part-grown
        // just after this and full 0.5 s later, and the fragment counts once toward its
        // achievement.
        Kit.Aim(0f, 0f, Vector3.right);
        Assert.True(behind.beam != null && mirrored.beam == null);
        Assert.InRange(fragment.glow.localScale.x, 0.01f, 0.99f);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1f, fragment.glow.localScale.x);
        Assert.Equal(1, SaveManager.GetAchProgress("AchFRAGMENT"));
    }

    // A glass at x 100 whose faces, both named "surface" and 10 apart, lie across the beams.
    static GlassObject Glass(GlassObject.GlassType type)
    {
        // The glass is rotated 90 degrees. Its faces are 20 by 20 by 1 boxes at x 95 and 105,
        // turned -90 and 90, so each spans z -10 to 10. crystalls is indexed by BeamColor.
        GlassObject glass = Kit.Part<GlassObject>("Glass", 100f, 0f, null, 90f);
        glass.type = type;
        glass.Colour = BeamColor.COLOR1;
        Kit.Control(glass, ControlType.STATIC);
        glass.animModel = Build.Anim(glass, "activation");
        glass.glow = Kit.Glow(glass);
        glass.crystalls = Kit.Variants(glass);
        glass.surface1 = Kit.Hit(glass, "surface", 95f, 0f, new Vector3(20f, 20f, 1f), -90f);
        glass.surface2 = Kit.Hit(glass, "surface", 105f, 0f, new Vector3(20f, 20f, 1f), 90f);
        return glass;
    }

    /// <summary>
    /// Each row pairs a glass type with what the probe at x 200 should take: coloured glass
    /// recolours to COLOR1, a lens makes the beam FAT, and the ice and dark lenses change its
    /// RayType.
    /// </summary>
    [Theory]
    [InlineData(GlassObject.GlassType.COLORED_GLASS, BeamColor.COLOR1, BeamIntensity.NORMAL, BeamType.NORMAL)]
    [InlineData(GlassObject.GlassType.LENS, BeamColor.WHITE, BeamIntensity.FAT, BeamType.NORMAL)]
    [InlineData(GlassObject.GlassType.ICE_LENS, BeamColor.WHITE, BeamIntensity.NORMAL, BeamType.ICE)]
    [InlineData(GlassObject.GlassType.DARK_LENS, BeamColor.WHITE, BeamIntensity.NORMAL, BeamType.DARK)]
    public void ALitGlassPassesTheBeamColouredFatOrReplacedBehindARaisedShield(GlassObject.GlassType type, BeamColor colour, BeamIntensity intensity, BeamType rayType)
    {
        Kit.Begin();
        GlassObject glass = Glass(type);
        Probe sink = SinkAt(200f, 0f);
        Kit.Play();
        // At 1.3 s the glass is lit but passes nothing while its glow grows; the passed beam is
        // checked 0.5 s later.
        EngineHost.RunFor(1.3f);
        Assert.Equal(LevelObjectState.ACTIVATED, glass.objectState);
        Assert.Null(sink.beam);
        Assert.InRange(glass.glow.localScale.x, 0.01f, 0.99f);

        EngineHost.RunFor(0.5f);
        Assert.Equal((colour, intensity, rayType), (sink.beam.Colour, sink.beam.Intensity, sink.beam.RayType));
        Assert.Equal(type == GlassObject.GlassType.COLORED_GLASS, glass.crystalls[(int)BeamColor.COLOR1].activeSelf);
        // Coloured glass adds no achievement progress, while each lens adds one under Ach followed
        // by its objectType.
        Assert.Equal(type == GlassObject.GlassType.COLORED_GLASS ? 0 : 1, SaveManager.GetAchProgress("Ach" + glass.objectType));

        // Other beams stop at the shield of a lens that replaces the beam.
        BeamObject other = Source(-100f, Vector3.forward, BeamIntensity.NORMAL, 100f);
        Assert.Equal(rayType != BeamType.NORMAL, other.currentHitInfo.collider != null);
    }

    [Fact]
    public void ABeamThatWouldLeaveTheGlassPastItsEdgeDoesNotPass()
    {
        Kit.Begin();
        GlassObject glass = Glass(GlassObject.GlassType.COLORED_GLASS);
        // Vector3.right turned -30 degrees about y is about (0.87, 0, 0.5).
        Vector3 slant = Quaternion.Euler(0f, -30f, 0f) * Vector3.right;
        // From x 80, z 0 on a straight line, the beam crosses the face at x 95 near z 8.7 and
        // reaches x 105 near z 14.4, past the face's edge at z 10.
        Kit.Aim(80f, 0f, slant);
        Kit.Play();
        EngineHost.RunFor(2.5f);
        // By 2.5 s the glass is lit, yet only the aimed beam exists.
        Assert.Equal((LevelObjectState.ACTIVATED, 1), (glass.objectState, Beams()));

        // The same slant nearer the middle leaves through the far face.
        Kit.Aim(80f, -8.4f, slant);
        EngineHost.RunFor(0.5f);
        Assert.Equal(2, Beams());
    }

    // A collector at x 100: its inputs, coloured eggs, 10 either side along z; its output along +x.
    static CollectorController Collector()
    {
        // The inputs are 4-unit cubes at z -10 and +10 that also serve as egg positions, and the
        // output point is at x 115. The second egg colour is also beamColor, which is why the
        // combined beam is COLOR2.
        CollectorController collector = Kit.Part<CollectorController>("Collector", 100f, 0f);
        collector.glow = Kit.Glow(collector);
        collector.coloredEggs = true;
        collector.firstEggColour = BeamColor.COLOR1;
        collector.secondEggColour = collector.beamColor = BeamColor.COLOR2;
        collector.firstColors = Kit.Variants(collector);
        collector.secondColors = Kit.Variants(collector);
        collector.firstEdging = Kit.Variants(collector);
        collector.secondEdging = Kit.Variants(collector);
        collector.uvMuver = Build.Child(collector, "uv").AddComponent<TextureMover>();
        collector.uvMuver.objects = new GameObject[0];
        collector.inputSurface1 = collector.firstEggPos = Kit.Hit(collector, "inputSurface1", 100f, -10f, Vector3.one * 4f);
        collector.inputSurface2 = collector.secondEggPos = Kit.Hit(collector, "inputSurface2", 100f, 10f, Vector3.one * 4f);
        collector.outputSurface = Kit.Point("output", 115f, 0f, collector);
        return collector;
    }

    [Fact]
    public void ACollectorCombinesTwoFatBeamsIntoOneFatBeamThatGoesWhenAnInputLeaves()
    {
        Kit.Begin();
        CollectorController collector = Collector();
        Probe sink = SinkAt(200f, 0f);
        // The player's beam is aimed away; the Source beams along +x at z -10 and +10 feed the two
        // inputs.
        Kit.Aim(0f, 0f, Vector3.left);
        Kit.Play();
        BeamObject first = Source(-10f, Vector3.right, BeamIntensity.FAT);
        EngineHost.RunFor(2f);
        // One fat input alone gives no output, even after 2 s.
        Assert.Null(sink.beam);
        Source(10f, Vector3.right, BeamIntensity.FAT);
        EngineHost.RunFor(0.5f);
        Assert.Equal((BeamColor.COLOR2, BeamIntensity.FAT), (sink.beam.Colour, sink.beam.Intensity));
        Assert.True(collector.firstEdging[(int)BeamColor.COLOR1].activeSelf && collector.secondEdging[(int)BeamColor.COLOR2].activeSelf);

        // Turning the first beam away and re-tracing it empties that input, so the output and that
        // input's COLOR1 edging go at once.
        first.SetDirection(Vector3.left);
        first.Act();
        Assert.Null(sink.beam);
        Assert.False(collector.firstEdging[(int)BeamColor.COLOR1].activeSelf);
        // A fat with a normal input gives a normal one.
        Source(-10f, Vector3.right, BeamIntensity.NORMAL);
        EngineHost.RunFor(0.5f);
        Assert.Equal(BeamIntensity.NORMAL, sink.beam.Intensity);
    }

    static BurningObstacleObject Cloud()
    {
        // Two 10-unit parts, at x 100 and x 120, sit on the line from the source at z 0 to the
        // probe at x 200.
        BurningObstacleObject cloud = Kit.Part<BurningObstacleObject>("Cloud", 100f, 0f);
        cloud.coloredGo = Kit.Variants(cloud);
        cloud.fakeObject = Build.Child(cloud, "fake");
        cloud.burnParticles = Build.Child(cloud, "burn").AddComponent<ParticleSystem>();
        Kit.Hit(cloud, "part1", 100f, 0f, Vector3.one * 10f);
        Kit.Hit(cloud, "part2", 120f, 0f, Vector3.one * 10f);
        return cloud;
    }

    [Fact]
    public void AFatBeamBurnsTheCloudPartByPartAndCountsTheCloudOnce()
    {
        Kit.Begin();
        BurningObstacleObject cloud = Cloud();
        Probe sink = SinkAt(200f, 0f);
        Kit.Play();
        EngineHost.RunFor(1f);
        // Once lit, the cloud carries two receiver holders, one for each part.
        Assert.Equal(2, cloud.GetComponentsInChildren<BeamRecieverHolder>().Length);
        Assert.Null(sink.beam);
        Assert.Equal(0, SaveManager.GetAchProgress("AchCloudlet"));

        // Just after the fat beam arrives, part1 is still shown while the burn particles play. 0.5
        // s later both holders are gone, the beam reaches x 200, and AchCloudlet counts the cloud
        // once.
        Source(0f, Vector3.right, BeamIntensity.FAT);
        Assert.True(cloud.transform.Find("part1").gameObject.activeSelf && cloud.burnParticles.isPlaying);
        EngineHost.RunFor(0.5f);
        Assert.Empty(cloud.GetComponentsInChildren<BeamRecieverHolder>());
        Assert.NotNull(sink.beam);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCloudlet"));
    }

    // A crystal at x 100: its activation collider a cube turned 45 degrees, its prism collider a
    // cube; the prism's outputs leave at x 115, turned 45 degrees to either side.
    static CrystalObject Crystal()
    {
        CrystalObject crystal = Kit.Part<CrystalObject>("Crystal", 100f, 0f);
        Kit.Control(crystal, ControlType.STATIC);
        crystal.availableModes = new[] { CrystalObject.CrystalMode.TRANSPARENT, CrystalObject.CrystalMode.MIRROR, CrystalObject.CrystalMode.PRISM };
        crystal.animModel = Build.Anim(crystal, "activation");
        crystal.animStatic = Build.Anim(crystal, "StaticQuake");
        // The activation collider is turned 45 degrees, while the prism collider sits under the
        // prism child, which is listed in prismModeModel.
        crystal.activationCollider = Kit.Hit(crystal, "crystal1_collider", 100f, 0f, Vector3.one * 20f, 45f);
        GameObject prism = Build.Child(crystal, "prism");
        Kit.Hit(crystal, "crystal1_collider_prism1", 100f, 0f, Vector3.one * 20f, 0f, prism.transform);
        crystal.prismModeModel.Add(prism);
        crystal.surface1 = Kit.Point("surface1", 115f, 0f, crystal);
        crystal.surface2 = Kit.Point("surface2", 115f, 0f, crystal, -45f);
        crystal.prismHeadPoint = Kit.Point("head", 115f, 0f, crystal, 45f);
        return crystal;
    }

    [Fact]
    public void ATapOnTheLitCrystalCyclesItThroughPassingMirroringAndSplittingTheBeam()
    {
        Kit.Begin();
        CrystalObject crystal = Crystal();
        // Probes: one straight behind at z 5, one at x 91 for the mirrored beam, and one 85 units
        // to each side for the prism outputs.
        Probe behind = SinkAt(200f, 5f);
        Probe mirrored = SinkAt(91f, 100f);
        Probe left = SinkAt(200f, 85f);
        Probe right = SinkAt(200f, -85f);
        Kit.Aim(0f, 5f, Vector3.right);
        Kit.Play();
        // Before the crystal is lit it passes the beam, and a tap changes nothing.
        Assert.NotNull(behind.beam);
        Tap(crystal);
        Assert.NotNull(behind.beam);

        EngineHost.RunFor(1.5f);
        // Once lit, each tap moves to the next of availableModes. This tap gives mirror mode,
        // plays StaticQuake and counts AchCRYSTAL once.
        Tap(crystal);
        Assert.True(crystal.animStatic.GetComponent<Animation>().IsPlaying("StaticQuake"));
        Assert.Null(behind.beam);
        Assert.True(mirrored.beam.direction == Vector3.forward);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCRYSTAL"));

        Tap(crystal);
        // One frame lets the prism mode take effect before its outputs are read.
        EngineHost.Frame();
        Assert.Null(mirrored.beam);
        Assert.True(crystal.isProcessingNow && left.beam != null && right.beam != null);
        // A beam from below at x 100 hits a BeamShield while the crystal splits. It is turned
        // back, and it re-traces on the next new-beam event.
        BeamObject other = Source(-200f, Vector3.forward, BeamIntensity.NORMAL, 100f);
        Assert.NotNull(other.currentHitInfo.collider.GetComponent<BeamShield>());
        other.SetDirection(Vector3.back);

        // The third tap wraps back to transparent: the prism outputs and every shield go, and
        // three beams remain, namely the aimed one, the turned-away one and the one passed behind.
        Tap(crystal);
        Assert.True(behind.beam != null && left.beam == null && right.beam == null);
        Assert.Empty(crystal.GetComponentsInChildren<BeamShield>());
        Assert.Equal(3, Beams());
    }

    static HoarderObject Hoarder()
    {
        HoarderObject hoarder = Kit.Part<HoarderObject>("Hoarder", 100f, 0f);
        Kit.Control(hoarder, ControlType.STATIC);
        Kit.Hit(hoarder, "body", 100f, 0f, Vector3.one * 20f);
        // The output point is 15 units along z, facing the probe at z 100.
        hoarder.outputPimple = Kit.Point("pimple", 100f, 15f, hoarder);
        hoarder.animModel = Build.Anim(hoarder, "activation", "charge");
        hoarder.animStatic = Build.Anim(hoarder, "StaticQuake");
        hoarder.uvMover = Build.Child(hoarder, "uv").AddComponent<TextureMover>();
        hoarder.uvMover.objects = new GameObject[0];
        hoarder.indicators = Kit.Variants(hoarder);
        hoarder.particleSystem = Build.Child(hoarder, "particles").AddComponent<ParticleSystem>();
        return hoarder;
    }

    [Fact]
    public void AHoarderChargedFullShootsOnTapAndItsShotFadesWhileTheChargeLeaksWithoutBeams()
    {
        Kit.Begin();
        HoarderObject hoarder = Hoarder();
        Probe sink = SinkAt(100f, 100f);
        Kit.Play();
        EngineHost.RunFor(1.8f);
        Assert.Equal(LevelObjectState.ACTIVATED, hoarder.objectState);

        // Half a charge leaks away, so half a charge more is not enough to shoot.
        Kit.Aim(0f, 0f, Vector3.left);
        // Three seconds without a beam, then half a second with one, leaves the charge short, so
        // the tap fires nothing.
        EngineHost.RunFor(3f);
        Kit.Aim(0f, 0f, Vector3.right);
        EngineHost.RunFor(0.5f);
        Tap(hoarder);
        Assert.Null(sink.beam);

        // One more second of input fills the charge, and the tap sends a white beam to the probe,
        // counting AchHOARDER once.
        EngineHost.RunFor(1f);
        Tap(hoarder);
        Assert.Equal(BeamColor.WHITE, sink.beam.Colour);
        Assert.Equal(1, SaveManager.GetAchProgress("AchHOARDER"));

        // With the input gone, the shot still reaches the probe after 5 s but is gone after 11 s.
        Kit.Aim(0f, 0f, Vector3.left);
        EngineHost.RunFor(5f);
        Assert.NotNull(sink.beam);
        EngineHost.RunFor(6f);
        Assert.Null(sink.beam);
    }

    [Fact]
    public void ALitConstructionActivatesTheObjectsOnItWhoseHalosFollowItsTurn()
    {
        Kit.Begin();
        ConstructionObject construction = Kit.Part<ConstructionObject>("Construction", 100f, -20f);
        ControlProxy control = Kit.Control(construction, ControlType.ROTATING);
        control.rotateTarget = construction.transform;
        construction.anim = Build.Anim(construction, "activation");
        FragmentObject fragment = Kit.Fragment(ControlType.STATIC);
        // The fragment becomes a child of the construction, and its glass receiver is pointed at
        // the construction; lighting hands it back to the fragment, as the Assert.Same below
        // shows.
        fragment.transform.parent = construction.transform;
        fragment.gameObject.tag = "LevelObject";
        BeamRecieverHolder glass = fragment.transparentColliderObject.GetComponent<BeamRecieverHolder>();
        glass.reciever = construction;
        Probe sink = SinkAt(200f, 0f);
        Kit.Play();
        int taps = 0;
        ControlType activated = ControlType.STATIC, deactivated = ControlType.STATIC;
        control.TouchEndedOnActivated_Event += () => taps++;
        control.ActivateControl_Event += t => activated = t;
        control.DeactivateControl_Event += t => deactivated = t;

        // A tap counts only once the construction is lit.
        Tap(construction);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, construction.objectState);
        Assert.Same(fragment, glass.reciever);
        Assert.Null(sink.beam);
        // The tap after lighting counts once, and DeactivateControl reports ROTATING.
        Tap(construction);
        Assert.Equal((1, ControlType.ROTATING), (taps, deactivated));
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, fragment.objectState);
        Assert.NotNull(sink.beam);
        Assert.Equal(1, SaveManager.GetAchProgress("AchCONSTRUCTION"));
        Assert.True(Build.HaloAt(fragment.transform.position));

        // A quarter turn, which is no tap, takes the fragment round to the construction's -x side,
        // its halo with it.
        Build.Drag(new Vector3(130f, 50f, -20f), new Vector3(100f, 50f, 10f));
        RenderTests.Near(new Vector3(80f, 30f, -20f), fragment.transform.position);
        Assert.Equal(270f, construction.transform.eulerAngles.y, 2);
        Assert.True(Build.HaloAt(fragment.transform.position));
        // ActivateControl reports ROTATING, but taps stays 1 and the control ends inactive.
        Assert.Equal((1, ControlType.ROTATING), (taps, activated));
        Assert.False(control.isControlActive);
    }
}
