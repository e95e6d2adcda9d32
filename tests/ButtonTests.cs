using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// A level built in code in the example's level scene, in place of its registered level, and
// switched on by Play. Beams go in the plane y = 30; the player starts at the origin facing +x.
static class Kit
{
    static Transform _level;

    public static void Begin()
    {
        Scenes.Register();
        EngineHost.Prefab("Prefabs/Levels/Level_0_0");
        // Flat, across the beams' plane, below the touches.
        Resources.Load<BoxCollider>("Prefabs/BeamShield").size = new Vector3(1f, 0.2f, 1f);
        GameObject line = EngineHost.Prefab("Prefabs/ButtonLine");
        line.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        TextureMover mover = line.AddComponent<TextureMover>();
        mover.objects = new[] { line };
        mover.maxcycles = 1f;
        EngineHost.LoadScene("GameScene");
        _level = new GameObject("Level").transform;
        _level.gameObject.SetActive(false);
        Part<Player>("Player", 0f, 0f, null, 90f);
    }

    public static void Play()
    {
        _level.gameObject.SetActive(true);
        EngineHost.Frame();
    }

    public static void Aim(float x, float z, Vector3 direction)
    {
        Transform player = _level.Find("Player");
        player.position = new Vector3(x, 30f, z);
        player.rotation = Quaternion.LookRotation(direction);
        LevelDummyHolder.instance.GenerateNewBeamEvent();
        EngineHost.Frame();
    }

    public static T Part<T>(string name, float x, float z, Component parent = null, float yaw = 0f) where T : Component
    {
        return Point(name, x, z, parent, yaw).gameObject.AddComponent<T>();
    }

    public static Transform Point(string name, float x, float z, Component parent, float yaw = 0f)
    {
        Transform point = new GameObject(name).transform;
        point.parent = parent != null ? parent.transform : _level;
        point.position = new Vector3(x, 30f, z);
        point.rotation = Quaternion.Euler(0f, yaw, 0f);
        return point;
    }

    public static Transform Hit(BeamReciever reciever, string name, float x, float z, Vector3 size, float yaw = 0f, Component parent = null)
    {
        BoxCollider box = Part<BoxCollider>(name, x, z, parent ?? reciever, yaw);
        box.size = size;
        box.gameObject.AddComponent<BeamRecieverHolder>().reciever = reciever;
        return box.transform;
    }

    // A flat touch collider above the beams' plane, and the control it gives.
    public static ControlProxy Control(Component levelObject, ControlType caps)
    {
        BoxCollider touch = levelObject.gameObject.AddComponent<BoxCollider>();
        touch.center = new Vector3(0f, 20f, 0f);
        touch.size = new Vector3(80f, 1f, 80f);
        ControlProxy control = levelObject.gameObject.AddComponent<ControlProxy>();
        typeof(ControlProxy).GetField("_controlCaps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, caps);
        return control;
    }

    // A fragment at x 100 with a glass face across the beams and, at z 40, a mirror facing -x+z.
    public static FragmentObject Fragment(ControlType caps)
    {
        FragmentObject fragment = Part<FragmentObject>("Fragment", 100f, 0f);
        Control(fragment, caps);
        fragment.transparentColliderObject = Hit(fragment, "glass", 100f, 0f, new Vector3(0.5f, 20f, 20f)).gameObject;
        fragment.mirrorColliderObject = Hit(fragment, "mirror", 100f, 40f, new Vector3(20f, 20f, 1f), -45f).gameObject;
        fragment.animModel = Build.Anim(fragment, "activation");
        fragment.glow = Glow(fragment);
        return fragment;
    }

    // Children switched off, of which the object shows one.
    public static GameObject[] Variants(Component parent, int count = 3)
    {
        return Enumerable.Range(0, count).Select(i => { GameObject go = Build.Child(parent, "variant"); go.SetActive(false); return go; }).ToArray();
    }

    public static Transform Glow(Component parent)
    {
        Transform glow = Build.Child(parent, "glow").transform;
        glow.localScale = new Vector3(0f, 0f, 1f);
        return glow;
    }

    public static ButtonObject Button(string name, float x, ActionType type, params Component[] targets)
    {
        ButtonObject button = Part<ButtonObject>(name, x, 0f);
        button.actionType = type;
        button.targets = targets.Select(t => t.gameObject).ToArray();
        button.lamps = Variants(button);
        button.animModel = Build.Anim(button, "activation");
        button.line = (GameObject)Resources.Load("Prefabs/ButtonLine");
        Hit(button, "body", x, 0f, new Vector3(0.5f, 20f, 20f));
        return button;
    }

    // A door whose opening, as the prefab's clip does, lets its glow and its waypoints go at its end.
    public static DoorObject Door(float x, float z, params WaypointProxy[] blocks)
    {
        DoorObject door = Part<DoorObject>("Door", x, z);
        AnimationClip open = new AnimationClip { length = 1f };
        open.AddEvent(new AnimationEvent { time = 1f, functionName = "AfterAnimation" });
        open.AddEvent(new AnimationEvent { time = 1f, functionName = "unblockWaypoints" });
        door.gameObject.AddComponent<Animation>().AddClip(open, "open");
        door.animModel = door.gameObject.AddComponent<AnimationProxy>();
        door.dependWaypoints = blocks;
        return door;
    }

    public static WaypointProxy[] Waypoints(params Vector3[] positions)
    {
        return positions.Select(p => Part<WaypointProxy>("wp", p.x, p.z)).ToArray();
    }
}

public class ButtonTests : GameTest
{
    // How the door's clip runs: 1 opening, -1 closing, 0 still.
    static float Moving(DoorObject door)
    {
        return door.animModel.isPlaying ? Mathf.Sign(door.GetComponent<Animation>()["open"].speed) : 0f;
    }

    static bool Glows(Component levelObject)
    {
        return Build.HaloAt(levelObject.transform.position, 200f);
    }

    [Fact]
    public void AFixableButtonOpensItsDoorOnceItsLineHasRun()
    {
        Kit.Begin();
        DoorObject door = Kit.Door(100f, 150f);
        ButtonObject button = Kit.Button("Button", 100f, ActionType.FIXABLE, door);
        button.dependColor = BeamColor.COLOR1;
        Kit.Play();
        TextureMover line = Object.FindObjectOfType<TextureMover>();
        Assert.True(button.lamps[1].activeSelf && !button.lamps[0].activeSelf);
        Assert.Equal(150f / 200f, line.transform.localScale.z, 3);

        // The button lights in 1.2 s; then the line runs before the door opens.
        EngineHost.RunFor(1.5f);
        Assert.True(line.gameObject.activeSelf && line.isActive);
        Assert.Equal(0f, Moving(door));
        EngineHost.RunFor(1.2f);
        Assert.False(line.gameObject.activeSelf);
        Assert.Equal(1f, Moving(door));
        Assert.True(Glows(door));

        // Its glow goes when the opening ends; it stays open without the beam, and the beam
        // coming back fires nothing more.
        EngineHost.RunFor(1f);
        Assert.False(Glows(door));
        Kit.Aim(0f, 0f, Vector3.left);
        EngineHost.RunFor(2f);
        Kit.Aim(0f, 0f, Vector3.right);
        EngineHost.RunFor(2f);
        Assert.Equal(LevelObjectState.ACTIVATED, door.objectState);
        Assert.False(line.gameObject.activeSelf || Glows(door));
        Assert.Equal(0f, Moving(door));
        Assert.Equal(1f, door.GetComponent<Animation>()["open"].normalizedTime);
    }

    [Fact]
    public void AnUnfixableButtonHoldsItsDoorOpenWhileLitAndTheBeamsFollowTheDoor()
    {
        Kit.Begin();
        DoorObject door = Kit.Door(100f, 150f);
        door.lineEndPoint = Kit.Point("end", 100f, 100f, door);
        Kit.Button("Button", 100f, ActionType.UNFIXABLE, door);
        Kit.Play();
        GameObject line = Object.FindObjectOfType<TextureMover>().gameObject;
        int traces = 0;
        LevelDummyHolder.instance.NewBeam_Event += () => traces++;

        EngineHost.RunFor(1.4f);
        Assert.Equal(1f, Moving(door));
        Assert.True(line.activeSelf);
        Assert.Equal(100f / 200f, line.transform.localScale.z, 3);
        traces = 0;
        EngineHost.RunFor(0.5f);
        Assert.Equal(15, traces);

        // It glows while the button holds it; when the beam leaves, it closes and its glow fades.
        EngineHost.RunFor(2.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, door.objectState);
        Assert.True(Glows(door));
        Kit.Aim(0f, 0f, Vector3.left);
        EngineHost.Frame();
        Assert.Equal(-1f, Moving(door));
        Assert.False(line.activeSelf);
        EngineHost.RunFor(1.5f);
        Assert.False(Glows(door));

        Kit.Aim(0f, 0f, Vector3.right);
        EngineHost.RunFor(1.5f);
        Assert.True(Moving(door) > 0f && line.activeSelf);
    }

    [Fact]
    public void TwoTransparentButtonsPassTheBeamOnAndOpenTheAggregatorsDoorOnlyTogether()
    {
        Kit.Begin();
        DoorObject door = Kit.Door(150f, 150f);
        TransparentButtonAggregator aggregator = Kit.Part<TransparentButtonAggregator>("Aggregator", 150f, 100f);
        aggregator.targets = new ButtonTarget[] { door };
        ButtonObject first = Kit.Button("First", 100f, ActionType.TRANSPARENT, aggregator);
        ButtonObject second = Kit.Button("Second", 200f, ActionType.TRANSPARENT, aggregator);
        aggregator.activators = new System.Collections.Generic.List<ButtonObject> { second, first };
        Kit.Play();

        // The first button passes the beam on once it has lit; the second one lights after it.
        EngineHost.RunFor(1.5f);
        Assert.Equal((LevelObjectState.ACTIVATED, LevelObjectState.INACTIVE), (first.objectState, second.objectState));
        Assert.Equal(0f, Moving(door));
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, second.objectState);
        Assert.Equal(1f, Moving(door));

        // Without the beam both let go, and the door closes.
        EngineHost.RunFor(1f);
        Kit.Aim(0f, 0f, Vector3.left);
        EngineHost.Frame();
        Assert.Equal(-1f, Moving(door));
    }

    [Fact]
    public void ComplexTargetsMoveTurningAtABlockedWaypointOrSpinWhileTheirButtonHoldsThemOn()
    {
        Kit.Begin();
        WaypointProxy[] waypoints = Kit.Waypoints(new Vector3(0f, 30f, 200f), new Vector3(100f, 30f, 200f), new Vector3(200f, 30f, 200f));
        DoorObject door = Kit.Door(100f, 250f, waypoints[1]);
        ComplexTargetObject mover = Kit.Part<ComplexTargetObject>("Mover", 150f, 210f);
        mover.gameObject.AddComponent<MeshRenderer>();
        Transform part = Kit.Point("part", 150f, 220f, mover);
        mover.waypoints = waypoints;
        mover.LeftWPIndex = 1;
        mover.RightWPIndex = 2;
        mover.movingType = ComplexTargetObject.MovingType.MOVE;
        mover.speed = 100f;
        ComplexTargetObject spinner = Kit.Part<ComplexTargetObject>("Spinner", 300f, 200f);
        spinner.gameObject.AddComponent<MeshRenderer>();
        spinner.movingType = ComplexTargetObject.MovingType.ROTATE;
        spinner.speed = 90f;
        Kit.Button("Button", 100f, ActionType.UNFIXABLE, mover, spinner);
        Kit.Play();

        // Put on the path, it waits for the button.
        Assert.Equal(new Vector3(150f, 30f, 200f), mover.transform.position);
        Assert.False(Glows(part));
        EngineHost.RunFor(1.25f);
        Assert.True(Glows(part));

        // It goes left to the blocked waypoint, pauses a second, and comes back.
        EngineHost.RunFor(0.75f);
        Assert.Equal(new Vector3(100f, 30f, 200f), mover.transform.position);
        EngineHost.RunFor(1.2f);
        Assert.InRange(mover.transform.position.x, 120f, 175f);
        Assert.True(Glows(part));
        Assert.InRange(spinner.transform.eulerAngles.y, 170f, 200f);

        // The door opened lets the waypoint go: past the end's pause it runs on through it.
        door.Activate(true, null);
        EngineHost.RunFor(3.5f);
        Assert.Equal(0, mover.LeftWPIndex);
        Assert.InRange(mover.transform.position.x, 0f, 99f);

        // The beam leaves: both stop where they are, and the halos go.
        Kit.Aim(0f, 0f, Vector3.left);
        EngineHost.Frame();
        Vector3 stopped = mover.transform.position;
        float angle = spinner.transform.eulerAngles.y;
        EngineHost.RunFor(1f);
        Assert.Equal((stopped, angle), (mover.transform.position, spinner.transform.eulerAngles.y));
        Assert.False(Glows(part));
    }
}
