using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds a level in code for the button and moving tests, as the host's part would: the game
/// scene (holder, input, achievements, a camera looking down, the game manager) and the level
/// prefab that the game manager loads, whose player sends the beam along +x at height 30.
/// </summary>
static class Kit
{
    public static Transform level;
    static GameObject _line;

    public static void Begin()
    {
        GameObject shield = EngineHost.Prefab("Prefabs/BeamShield");
        shield.AddComponent<BoxCollider>();
        shield.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        shield.AddComponent<BeamShield>();
        _line = EngineHost.Prefab("Prefabs/ButtonLine");
        _line.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        TextureMover mover = _line.AddComponent<TextureMover>();
        mover.objects = new[] { _line };
        mover.maxcycles = 1f;
        level = EngineHost.Prefab("Prefabs/Levels/Level_0_0").transform;
        Part<Player>("Player", new Vector3(0f, 30f, 0f)).transform.rotation = Quaternion.LookRotation(Vector3.right);
        EngineHost.RegisterScene("GameScene", () =>
        {
            new GameObject("LevelDummyHolder").AddComponent<LevelDummyHolder>();
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("AchManager").AddComponent<AchManager>();
            Camera camera = new GameObject("camera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 300f;
            camera.transform.position = new Vector3(0f, 500f, 0f);
            camera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            new GameObject("GameManager").AddComponent<GameManager>();
        });
    }

    public static T Part<T>(string name, Vector3 position, Component parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent != null ? parent.transform : level;
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The live object of that name in the loaded level.
    /// </summary>
    public static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static AnimationProxy Anim(Component parent, params string[] clips)
    {
        GameObject go = Build.Child(parent, "anim");
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
            animation.AddClip(new AnimationClip { length = 1f }, clip);
        return go.AddComponent<AnimationProxy>();
    }

    public static AnimationState Clip(AnimationProxy proxy, string clip)
    {
        return proxy.GetComponent<Animation>()[clip];
    }

    /// <summary>
    /// A box on the object that beams hit and hand to the receiver.
    /// </summary>
    public static void Body(BeamReciever reciever, Vector3 size)
    {
        reciever.gameObject.AddComponent<BoxCollider>().size = size;
        reciever.gameObject.AddComponent<BeamRecieverHolder>().reciever = reciever;
    }

    /// <summary>
    /// A private field that the editor would set on the prefab.
    /// </summary>
    public static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static ButtonObject Button(string name, float x, ActionType type, params Component[] targets)
    {
        ButtonObject button = Part<ButtonObject>(name, new Vector3(x, 30f, 0f));
        button.actionType = type;
        button.targets = targets.Select(t => t.gameObject).ToArray();
        button.lamps = new[] { Build.Child(button, "lamp0"), Build.Child(button, "lamp1"), Build.Child(button, "lamp2") };
        foreach (GameObject lamp in button.lamps) lamp.SetActive(false);
        button.animModel = Anim(button, "activation");
        button.line = _line;
        Body(button, new Vector3(0.5f, 20f, 20f));
        return button;
    }

    public static DoorObject Door(string name, Vector3 position, params WaypointProxy[] blocks)
    {
        DoorObject door = Part<DoorObject>(name, position);
        door.animModel = Anim(door, "open");
        door.dependWaypoints = blocks;
        return door;
    }

    public static WaypointProxy[] Waypoints(params Vector3[] positions)
    {
        return positions.Select((p, i) => Part<WaypointProxy>("wp" + i, p)).ToArray();
    }

    /// <summary>
    /// Whether a halo quad of that size is shown around the point.
    /// </summary>
    public static bool HaloAt(Vector3 point, float size)
    {
        return Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Any(f => f.gameObject.activeInHierarchy && f.mesh.vertexCount == 4
            && Mathf.Abs(f.mesh.vertices.Max(v => v.x) - f.mesh.vertices.Min(v => v.x) - size) < 0.01f
            && (f.transform.position + f.mesh.vertices.Aggregate((a, b) => a + b) / 4f - point).sqrMagnitude < 0.01f);
    }

    /// <summary>
    /// Turns the player, and so the beam, and lets the beams be traced again.
    /// </summary>
    public static void Aim(Vector3 direction)
    {
        Player.instance.transform.rotation = Quaternion.LookRotation(direction);
        LevelDummyHolder.instance.GenerateNewBeamEvent();
    }
}

public class ButtonTests : GameTest
{
    [Fact]
    public void AFixableButtonOpensItsDoorOnceItsLineHasRun()
    {
        Kit.Begin();
        DoorObject door = Kit.Door("Door", new Vector3(100f, 30f, 150f));
        ButtonObject button = Kit.Button("Button", 100f, ActionType.FIXABLE, door);
        button.dependColor = BeamColor.COLOR1;
        EngineHost.LoadScene("GameScene");
        button = Kit.Get<ButtonObject>("Button");
        door = Kit.Get<DoorObject>("Door");
        TextureMover line = Object.FindObjectOfType<TextureMover>();
        Assert.True(button.lamps[1].activeSelf && !button.lamps[0].activeSelf);
        Assert.Equal(150f / 200f, line.transform.localScale.z, 3);

        // The button lights in 1.2 s; then the line runs before the door opens.
        EngineHost.RunFor(1.5f);
        Assert.True(line.gameObject.activeSelf && line.isActive);
        Assert.False(door.animModel.isPlaying);
        EngineHost.RunFor(1f);
        Assert.False(line.gameObject.activeSelf);
        AnimationState open = Kit.Clip(door.animModel, "open");
        Assert.True(door.animModel.isPlaying && open.speed > 0f);

        // Its glow goes when the opening ends; it stays open without the beam, and the beam
        // coming back fires nothing more.
        EngineHost.RunFor(1f);
        Assert.True(Kit.HaloAt(door.transform.position, 200f));
        door.SendMessage("AfterAnimation", SendMessageOptions.RequireReceiver);
        Kit.Aim(Vector3.left);
        EngineHost.RunFor(2f);
        Kit.Aim(Vector3.right);
        EngineHost.RunFor(2f);
        Assert.Equal(LevelObjectState.ACTIVATED, door.objectState);
        Assert.False(line.gameObject.activeSelf || door.animModel.isPlaying);
        Assert.True(open.speed > 0f && open.time == open.length);
        Assert.False(Kit.HaloAt(door.transform.position, 200f));
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void AnUnfixableButtonHoldsItsDoorOpenWhileLitAndTheBeamsFollowTheDoor()
    {
        Kit.Begin();
        DoorObject door = Kit.Door("Door", new Vector3(100f, 30f, 150f));
        door.lineEndPoint = Build.Child(door, "end").transform;
        door.lineEndPoint.position = new Vector3(100f, 30f, 100f);
        Kit.Button("Button", 100f, ActionType.UNFIXABLE, door);
        EngineHost.LoadScene("GameScene");
        door = Kit.Get<DoorObject>("Door");
        GameObject line = Object.FindObjectOfType<TextureMover>().gameObject;
        int traces = 0;
        LevelDummyHolder.instance.NewBeam_Event += () => traces++;

        EngineHost.RunFor(1.4f);
        AnimationState open = Kit.Clip(door.animModel, "open");
        Assert.True(door.animModel.isPlaying && open.speed > 0f);
        Assert.True(line.activeSelf);
        Assert.Equal(100f / 200f, line.transform.localScale.z, 3);
        traces = 0;
        EngineHost.RunFor(0.5f);
        Assert.Equal(15, traces);

        // It glows while the button holds it; when the beam leaves, it closes and its glow fades.
        EngineHost.RunFor(1f);
        door.SendMessage("AfterAnimation", SendMessageOptions.RequireReceiver);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, door.objectState);
        Assert.True(Kit.HaloAt(door.transform.position, 200f));
        Kit.Aim(Vector3.left);
        EngineHost.Frames(2);
        Assert.True(door.animModel.isPlaying && open.speed < 0f);
        Assert.False(line.activeSelf);
        EngineHost.RunFor(1.5f);
        Assert.False(Kit.HaloAt(door.transform.position, 200f));

        // Lit again, it opens again.
        Kit.Aim(Vector3.right);
        EngineHost.RunFor(1.5f);
        Assert.True(open.speed > 0f && line.activeSelf);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void TwoTransparentButtonsPassTheBeamOnAndOpenTheAggregatorsDoorOnlyTogether()
    {
        Kit.Begin();
        DoorObject door = Kit.Door("Door", new Vector3(150f, 30f, 150f));
        TransparentButtonAggregator aggregator = Kit.Part<TransparentButtonAggregator>("Aggregator", new Vector3(150f, 30f, 100f));
        aggregator.targets = new ButtonTarget[] { door };
        ButtonObject first = Kit.Button("First", 100f, ActionType.TRANSPARENT, aggregator);
        ButtonObject second = Kit.Button("Second", 200f, ActionType.TRANSPARENT, aggregator);
        aggregator.activators = new System.Collections.Generic.List<ButtonObject> { second, first };
        EngineHost.LoadScene("GameScene");
        door = Kit.Get<DoorObject>("Door");
        first = Kit.Get<ButtonObject>("First");
        second = Kit.Get<ButtonObject>("Second");

        // The first button passes the beam on once it has lit; the second one lights after it.
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, first.objectState);
        Assert.Equal(LevelObjectState.INACTIVE, second.objectState);
        Assert.False(door.animModel.isPlaying);
        EngineHost.RunFor(1.5f);
        Assert.Equal(LevelObjectState.ACTIVATED, second.objectState);
        AnimationState open = Kit.Clip(door.animModel, "open");
        Assert.True(door.animModel.isPlaying && open.speed > 0f);

        // Without the beam both let go, and the door closes.
        EngineHost.RunFor(1f);
        Kit.Aim(Vector3.left);
        EngineHost.Frames(2);
        Assert.True(door.animModel.isPlaying && open.speed < 0f);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ComplexTargetsMoveTurningAtABlockedWaypointOrSpinWhileTheirButtonHoldsThemOn()
    {
        Kit.Begin();
        WaypointProxy[] waypoints = Kit.Waypoints(new Vector3(0f, 30f, 200f), new Vector3(100f, 30f, 200f), new Vector3(200f, 30f, 200f));
        DoorObject door = Kit.Door("Door", new Vector3(100f, 30f, 250f), waypoints[1]);
        ComplexTargetObject mover = Kit.Part<ComplexTargetObject>("Mover", new Vector3(150f, 30f, 210f));
        mover.gameObject.AddComponent<MeshRenderer>();
        Build.Child(mover, "part").transform.position = new Vector3(150f, 30f, 220f);
        mover.waypoints = waypoints;
        mover.LeftWPIndex = 1;
        mover.RightWPIndex = 2;
        mover.movingType = ComplexTargetObject.MovingType.MOVE;
        mover.speed = 100f;
        ComplexTargetObject spinner = Kit.Part<ComplexTargetObject>("Spinner", new Vector3(300f, 30f, 200f));
        spinner.gameObject.AddComponent<MeshRenderer>();
        spinner.movingType = ComplexTargetObject.MovingType.ROTATE;
        spinner.speed = 90f;
        Kit.Button("Button", 100f, ActionType.UNFIXABLE, mover, spinner);
        EngineHost.LoadScene("GameScene");
        mover = Kit.Get<ComplexTargetObject>("Mover");
        spinner = Kit.Get<ComplexTargetObject>("Spinner");
        Transform part = mover.transform.Find("part");

        // Put on the path, it waits for the button.
        EngineHost.Frame();
        Assert.Equal(new Vector3(150f, 30f, 200f), mover.transform.position);
        Assert.False(Kit.HaloAt(part.position, 200f));
        EngineHost.RunFor(1.25f);
        Assert.True(Kit.HaloAt(part.position, 200f));

        // It goes left to the blocked waypoint, pauses a second, and comes back.
        EngineHost.RunFor(0.75f);
        Assert.Equal(new Vector3(100f, 30f, 200f), mover.transform.position);
        EngineHost.RunFor(1.2f);
        Assert.InRange(mover.transform.position.x, 120f, 175f);
        Assert.True(Kit.HaloAt(part.position, 200f));
        float angle = spinner.transform.eulerAngles.y;
        Assert.InRange(angle, 170f, 200f);

        // The door lets the waypoint go: past the end's pause it runs on through it.
        Kit.Get<DoorObject>("Door").SendMessage("unblockWaypoints", SendMessageOptions.RequireReceiver);
        EngineHost.RunFor(3.5f);
        Assert.Equal(0, mover.LeftWPIndex);
        Assert.InRange(mover.transform.position.x, 0f, 99f);

        // The beam leaves: both stop where they are, and the halos go.
        Kit.Aim(Vector3.left);
        EngineHost.Frames(2);
        Vector3 stopped = mover.transform.position;
        angle = spinner.transform.eulerAngles.y;
        EngineHost.RunFor(1f);
        Assert.Equal(stopped, mover.transform.position);
        Assert.Equal(angle, spinner.transform.eulerAngles.y);
        Assert.False(Kit.HaloAt(part.position, 200f));
        Assert.Empty(EngineHost.errors);
    }
}
