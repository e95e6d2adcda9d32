/*
 * Plays the game scene to check winning, skipping, world completion and pausing. It also aims bare
 * beams at Probe receivers that record every call from the beam system. Each Probe writes the
 * number of beams it held when a call arrived. This shows that a beam is counted before StartBeam
 * and removed before ReleaseBeam, and in what order activation events come.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A receiver that records what the beams and its activation tell it, with the beam count it
// had then, and shows the beam it has.
class Probe : BeamReciever
{
    /// <summary>
    /// The entries look like "Start1" or "Release0": the call's name followed by the count of
    /// _recievedBeams at that moment.
    /// </summary>
    public List<string> calls = new List<string>();
    public bool reflect;
    public BeamObject beam { get { return _recievedBeams.FirstOrDefault(); } }
    public override LevelObjectTypes objectType { get { return LevelObjectTypes.UNKNOWN; } }
    protected override void PreConstructObject() { needShield = false; }
    public override void StartBeam(BeamObject beam)
    {
        calls.Add("Start" + _recievedBeams.Count);
        // When reflect is set, the beam's copy starts 2 units past the hit point. Hitting a box 1
        // unit wide centred at x=10 from the left gives a hit at x=9.5 and an origin at 11.5,
        // which is clear of this collider, so the copy goes on to the next receiver.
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

public class LevelTests : GameTest
{
    static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    static void Play()
    {
        // Scenes are registered before every load, so GameScene can be built.
        Scenes.Register();
        EngineHost.LoadScene("GameScene");
    }

    [Fact]
    public void TheBeamLightsTheBudWhoseTapFliesTheStarsAndSavesTheWin()
    {
        Play();
        BudObject bud = Find<BudObject>();
        GameGUI gui = Find<GameGUI>();
        EngineHost.Frame();
        // A tap before the bud is lit neither opens a popup nor completes level 0,0.
        Build.Tap(bud, "OnTouch");
        Assert.False(PopupManager.instance.isPopup);
        Assert.NotEqual(LevelState.COMPLETED, SaveManager.GetLevelCompleteness(0, 0));

        // The fragment lights, passes the beam on, and the bud lights in turn.
        EngineHost.RunFor(3f);
        Assert.Equal((LevelObjectState.ACTIVATED, LevelObjectState.ACTIVATED), (Find<FragmentObject>().objectState, bud.objectState));
        // One lit bud gives one star, and only its first star object is shown.
        Assert.Equal(1, StarsManager.StarsCount);
        Assert.True(bud.budStars[0].activeSelf && !bud.budStars[1].activeSelf);

        // The win hides the game GUI and saves level 0,0 as completed with 1 star and level 0,1 as
        // opened. The star then flies to the bud's first star place before the win popup opens.
        Build.Tap(bud, "OnTouch");
        Assert.False(gui.gameObject.activeSelf);
        Assert.Equal((LevelState.COMPLETED, 1), (SaveManager.GetLevelCompleteness(0, 0), SaveManager.GetStarsForLevel(0, 0)));
        Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(0, 1));
        EngineHost.RunFor(3f);
        StarController star = StarsManager.GetStar(0);
        Assert.Equal(bud.starPlaces[0].position, star.transform.position);
        WinPopup win = Assert.IsType<WinPopup>(PopupManager.instance.currentPopup);
        Assert.True(win.stars[0].activeSelf && !win.stars[1].activeSelf);
        Assert.Equal("Level 1", win.titleText.text);

        Build.Tap(win, "OnMenu");
        EngineHost.RunFor(1f);
        Assert.Equal("MenuScene", Application.loadedLevelName);
    }

    [Fact]
    public void SkipOpensTheWinPopupBeforeTheStarsLand()
    {
        Play();
        BudObject bud = Find<BudObject>();
        EngineHost.RunFor(3f);
        Build.Tap(bud, "OnTouch");
        // The skip button shows from the winning tap. A frame passes before it is tapped.
        GameObject skip = LevelDummyHolder.instance.skipHelper;
        Assert.True(skip.activeSelf);
        EngineHost.Frame();
        Build.Tap(skip.GetComponent<GolButton>());
        WinPopup win = Assert.IsType<WinPopup>(PopupManager.instance.currentPopup);
        // Skip opens the win popup at once with its star not yet shown. The same popup stays, and
        // the star appears when the flight ends.
        Assert.False(skip.activeSelf || win.stars[0].activeSelf);
        EngineHost.RunFor(3f);
        Assert.Same(win, PopupManager.instance.currentPopup);
        Assert.True(win.stars[0].activeSelf);
    }

    [Fact]
    public void AWinThatFillsItsWorldHasTheMenuCompleteItAndAReplayOfItsLastLevelMoveOn()
    {
        Scenes.Register();
        // Levels 0 to 23 are won, so the loop plays level 24, the world's last. The first win asks
        // to move and open the next world; the replay only moves.
        Menu.Complete(0, 24);
        for (int play = 0; play < 2; play++)
        {
            PlayerProfile.instance.SetCurrentLevel(0, 24);
            EngineHost.LoadScene("GameScene");
            EngineHost.RunFor(3f);
            Build.Tap(Find<BudObject>(), "OnTouch");
            Assert.Equal(play == 0 ? OpenWorld.MOVE_N_OPEN : OpenWorld.JUST_MOVE, CSCompleteWorld.worldCompleted);
        }
        // The first win opened world 1's first level and finished AchWorldCompleted0.
        Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(1, 0));
        Assert.Contains(AchManager.instance.doneAchievements, a => a.name == "AchWorldCompleted0");
    }

    [Fact]
    public void PauseHaltsTheLevelAndResumesRestartsOrLeavesIt()
    {
        Play();
        GameGUI gui = Find<GameGUI>();
        EngineHost.RunFor(0.5f);
        Build.Tap(gui, "OnPause");
        PausePopup pause = Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
        Assert.False(gui.gameObject.activeSelf);
        // While paused the level does not advance: 3 seconds later the fragment is still inactive.
        // After resuming, 1.5 seconds are enough to light it.
        EngineHost.RunFor(3f);
        Assert.Equal(LevelObjectState.INACTIVE, Find<FragmentObject>().objectState);

        Build.Tap(pause, "OnResume");
        Assert.True(gui.gameObject.activeSelf);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, Find<FragmentObject>().objectState);

        Build.Tap(gui, "OnPause");
        Build.Tap(PopupManager.instance.currentPopup, "OnRestart");
        EngineHost.RunFor(1f);
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Equal(LevelObjectState.INACTIVE, Find<FragmentObject>().objectState);
        // Restart reloads the level and counts a second launch of it.
        Assert.Equal(2, SaveManager.GetLevelLaunchAmount(PlayerProfile.currentLevel));

        Build.Tap(Find<GameGUI>(), "OnPause");
        Build.Tap(PopupManager.instance.currentPopup, "OnMenu");
        // Leaving for the menu puts the time scale back to 1 before the scene loads.
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFor(1f);
        Assert.Equal("MenuScene", Application.loadedLevelName);
    }

    static Probe Target(string name, float x)
    {
        Probe probe = new GameObject(name).AddComponent<Probe>();
        probe.transform.position = new Vector3(x, 0f, 0f);
        // The box is 1 unit wide along x and 10 in the other directions, so a beam along the x
        // axis hits its face at x-0.5. The holder links the collider to the probe.
        probe.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 10f);
        probe.gameObject.AddComponent<BeamRecieverHolder>().reciever = probe;
        return probe;
    }

    static BeamObject Beam(Vector3 direction)
    {
        // Act is called once here, so the beam already has its first target when returned.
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
        // The first Act finds the nearer probe at x=10. A second Act on the same target reports no
        // change and calls ProcessBeam.
        Assert.True(beam.hasTargetChanged);
        Assert.Same(first, beam.targetObject);
        beam.Act();
        Assert.False(beam.hasTargetChanged);
        beam.SetDirection(Vector3.left);
        beam.Act();
        // Turned away, the beam drops its target: Release0 and OnBreak follow, and the hit point
        // goes back to zero.
        Assert.Null(beam.targetObject);
        Assert.Equal(new[] { "OnStart", "Start1", "Process1", "Release0", "OnBreak" }, first.calls);
        Assert.Equal(Vector3.zero, beam.currentHitInfo.point);

        first.calls.Clear();
        // Now the probe reflects, so the copy starts beyond the first probe, hits the second, and
        // keeps the first beam as its source.
        first.reflect = true;
        beam.SetDirection(Vector3.right);
        beam.Act();
        BeamObject reflection = beam.reflection;
        Assert.Same(beam, reflection.sourceBeam);
        Assert.Same(second, reflection.targetObject);
        Assert.Equal(Color.yellow, reflection.GetComponent<Renderer>().material.color);
        // After a frame both beams are gone. Each probe logged only its start and a release, so
        // destroying the first beam also released the reflection's target.
        beam.DestroySelf();
        EngineHost.Frame();
        Assert.True(beam == null && reflection == null);
        Assert.All(new[] { first, second }, p => Assert.Equal(new[] { "OnStart", "Start1", "Release0", "OnBreak" }, p.calls));
    }

    [Fact]
    public void AnActivationCompletesWhenTheHaloIsFullAndBreaksWhenTheBeamLeavesEarlier()
    {
        new GameObject("holder").AddComponent<LevelDummyHolder>();
        Probe probe = Target("probe", 10f);
        BeamObject beam = Beam(Vector3.right);
        // Half a second on the probe is too short: the beam leaves, activation breaks and the
        // probe stays inactive.
        EngineHost.RunFor(0.5f);
        beam.SetDirection(Vector3.left);
        beam.Act();
        EngineHost.RunFor(2f);
        Assert.Equal(LevelObjectState.INACTIVE, probe.objectState);

        // In each pass the beam stays on for 1.5 seconds, which completes the activation. The
        // first completion calls OnFirst before OnActivate, and later ones call only OnActivate.
        // Every departure still ends with OnBreak, and the probe stays activated.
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
