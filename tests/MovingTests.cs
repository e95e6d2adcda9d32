using System.Linq;
using UnityEngine;
using Xunit;

public class MovingTests : GameTest
{
    static Vector2 ScreenOf(Vector3 point)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(point);
        return new Vector2(screen.x, screen.y);
    }

    /// <summary>
    /// A finger put down on the first point, moved through the others and lifted, a frame a step.
    /// </summary>
    static void Drag(params Vector3[] points)
    {
        EngineHost.Touch(ScreenOf(points[0]), TouchPhase.Began);
        EngineHost.Frame();
        foreach (Vector3 point in points.Skip(1))
        {
            EngineHost.Touch(ScreenOf(point), TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.Touch(ScreenOf(points[points.Length - 1]), TouchPhase.Ended);
        EngineHost.Frame();
    }

    /// <summary>
    /// A fragment in the beam at x 100 that the player may control; its body, which beams and
    /// touches hit, reaches above its shield.
    /// </summary>
    static ControlProxy Fragment(ControlType controlType)
    {
        FragmentObject fragment = Kit.Part<FragmentObject>("Fragment", new Vector3(100f, 30f, 0f));
        ControlProxy control = fragment.gameObject.AddComponent<ControlProxy>();
        Kit.Serialized(control, "_controlCaps", controlType);
        Kit.Body(fragment, new Vector3(0.5f, 100f, 20f));
        fragment.transparentColliderObject = fragment.gameObject;
        fragment.mirrorColliderObject = Kit.Part<BoxCollider>("mirror", new Vector3(100f, -500f, 0f), fragment).gameObject;
        fragment.animModel = Kit.Anim(fragment, "activation");
        fragment.animStatic = Kit.Anim(fragment, "StaticQuake");
        fragment.glow = Build.Child(fragment, "glow").transform;
        return control;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " is not " + actual);
    }

    static Vector3[] RailPoses(MovingRailStack stack, int from, int to)
    {
        return Enumerable.Range(from, to - from + 1).Select(i => stack[i].pos).ToArray();
    }

    [Fact]
    public void ALitMovingFragmentGrowsItsRailsAndIsDraggedAlongThemUpToAClosedDoor()
    {
        Kit.Begin();
        ControlProxy control = Fragment(ControlType.MOVING);
        control.waypoints = Kit.Waypoints(new Vector3(100f, 30f, -200f), new Vector3(100f, 30f, 100f), new Vector3(100f, 30f, 200f));
        control.RightWPIndex = 1;
        Kit.Door("Door", new Vector3(150f, 30f, 100f), control.waypoints[1]);
        SelectionProxy selection = control.gameObject.AddComponent<SelectionProxy>();
        selection.selectionParticles = Kit.Part<ParticleSystem>("selection", Vector3.zero, control);
        selection.selectors = Enumerable.Range(0, 4).Select(i => Build.Child(control, "selector" + i)).ToArray();
        foreach (GameObject selector in selection.selectors) selector.SetActive(false);
        MovingRailsProxy rails = control.gameObject.AddComponent<MovingRailsProxy>();
        rails._pathSegmentGO = EngineHost.Prefab("Prefabs/RailSegment").transform;
        EngineHost.LoadScene("GameScene");
        control = Kit.Get<ControlProxy>("Fragment");
        selection = control.GetComponent<SelectionProxy>();
        Transform fragment = control.transform;
        EngineHost.Frame();

        // Not lit yet, it does not move; lit, its rails grow from it to both ends, and it waits.
        Drag(fragment.position, fragment.position + new Vector3(0f, 0f, 50f));
        EngineHost.RunFor(1.3f);
        Drag(fragment.position, fragment.position + new Vector3(0f, 0f, 50f));
        Near(new Vector3(100f, 30f, 0f), fragment.position);
        EngineHost.RunFor(1.5f);
        MovingRailStack left = new MovingRailStack(), right = new MovingRailStack();
        WaypointProxy[] ends = { control.waypoints[0], control.waypoints[2] };
        left.SetWayPoints(ends, fragment.position, 0);
        right.SetWayPoints(ends.Reverse().ToArray(), fragment.position, 0);
        Transform railRoot = GameObject.Find("RailSeg").transform;
        Vector3[] segments() => railRoot.Cast<Transform>().Select(t => t.position).OrderBy(p => p.z).ToArray();
        Assert.Equal(RailPoses(left, 0, 5).Concat(RailPoses(right, 0, 5).Reverse()), segments());

        // Dragged, it is selected and follows the finger; the segments it passes go behind it.
        EngineHost.Touch(ScreenOf(fragment.position), TouchPhase.Began);
        EngineHost.Frame();
        Assert.True(control.isControlActive && selection.selectors[1].activeSelf);
        EngineHost.Touch(ScreenOf(new Vector3(120f, 30f, 60f)), TouchPhase.Moved);
        EngineHost.Frame();
        Near(new Vector3(100f, 30f, 60f), fragment.position);
        Assert.True(Kit.HaloAt(fragment.position, 150f));
        Assert.Equal(RailPoses(left, 0, 7).Concat(RailPoses(right, 0, 3).Reverse()), segments());

        // The door keeps it off its waypoint until the waypoint is let go; the last one ends the path.
        EngineHost.Touch(ScreenOf(new Vector3(100f, 30f, 150f)), TouchPhase.Moved);
        EngineHost.Frame();
        Near(new Vector3(100f, 30f, 100f), fragment.position);
        EngineHost.Touch(ScreenOf(new Vector3(100f, 30f, 150f)), TouchPhase.Ended);
        EngineHost.Frame();
        Assert.False(control.isControlActive || selection.selectors[1].activeSelf || Kit.HaloAt(fragment.position, 150f));
        bool blockedWhenTold = false;
        control.waypoints[1].UnblockEvent += () => blockedWhenTold = control.waypoints[1].isBlocked;
        Kit.Get<DoorObject>("Door").SendMessage("unblockWaypoints", SendMessageOptions.RequireReceiver);
        Assert.True(blockedWhenTold && !control.waypoints[1].isBlocked);
        Drag(fragment.position, new Vector3(100f, 30f, 150f), new Vector3(100f, 30f, 280f));
        Near(new Vector3(100f, 30f, 200f), fragment.position);
        Assert.Equal(1, control.LeftWPIndex);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ALitConstructionTakesTapsAndTurnsItsRotateTargetAsItIsDraggedAround()
    {
        Kit.Begin();
        ConstructionObject construction = Kit.Part<ConstructionObject>("Construction", new Vector3(100f, 30f, 0f));
        Kit.Body(construction, new Vector3(20f, 100f, 20f));
        construction.anim = Kit.Anim(construction, "activation");
        ControlProxy control = construction.gameObject.AddComponent<ControlProxy>();
        Kit.Serialized(control, "_controlCaps", ControlType.ROTATING);
        control.rotateTarget = Build.Child(construction, "turning").transform;
        control.rotateTarget.position = construction.transform.position;
        EngineHost.LoadScene("GameScene");
        control = Kit.Get<ControlProxy>("Construction");
        Vector3 centre = control.transform.position;
        int taps = 0;
        ControlType activated = ControlType.STATIC, deactivated = ControlType.STATIC;
        control.TouchEndedOnActivated_Event += () => taps++;
        control.ActivateControl_Event += t => activated = t;
        control.DeactivateControl_Event += t => deactivated = t;
        EngineHost.Frame();

        // A tap counts only once the construction is lit.
        EngineHost.Tap(ScreenOf(centre));
        EngineHost.Frames(2);
        EngineHost.RunFor(1.5f);
        EngineHost.Tap(ScreenOf(centre));
        EngineHost.Frames(2);
        Assert.Equal(1, taps);
        Assert.Equal(ControlType.ROTATING, deactivated);

        // A drag a quarter round it turns it a quarter, and is no tap.
        EngineHost.Touch(ScreenOf(centre + new Vector3(8f, 0f, 0f)), TouchPhase.Began);
        EngineHost.Frame();
        Assert.True(control.isControlActive && activated == ControlType.ROTATING);
        foreach (Vector3 point in new[] { new Vector3(30f, 0f, 30f), new Vector3(0f, 0f, 30f) })
        {
            EngineHost.Touch(ScreenOf(centre + point), TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.Touch(ScreenOf(centre + new Vector3(0f, 0f, 30f)), TouchPhase.Ended);
        EngineHost.Frame();
        Assert.Equal(270f, control.rotateTarget.eulerAngles.y, 2);
        Assert.False(control.isControlActive);
        Assert.Equal(1, taps);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void APathNavigatorFollowsThePathSentToItAndARotatorSpinsClockwise()
    {
        PathNavigator navigator = new GameObject("navigator").AddComponent<PathNavigator>();
        navigator.transform.position = new Vector3(0f, 5f, 0f);
        navigator.gameObject.SendMessage("SetPath", new[] { new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 100f), new Vector3(110f, 0f, 100f) });
        Near(new Vector3(10f, 5f, 0f), navigator.transform.position);
        EngineHost.RunFor(0.5f);
        Assert.InRange(navigator.transform.position.z, 45f, 55f);
        EngineHost.RunFor(1f);
        Assert.InRange(navigator.transform.position.x, 55f, 65f);
        EngineHost.RunFor(1f);
        Near(new Vector3(110f, 5f, 100f), navigator.transform.position);

        Rotator rotator = new GameObject("rotator").AddComponent<Rotator>();
        EngineHost.RunFor(1f);
        Assert.InRange(360f - rotator.transform.eulerAngles.z, 50f, 200f);
        Assert.Empty(EngineHost.errors);
    }
}
