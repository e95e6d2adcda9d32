/*
 * Drives a moving fragment through lighting, rail growth, dragging and a door-held waypoint, and
 * checks that a path navigator and a rotator move. The first test builds the scene with Kit and
 * wires its proxies before Kit.Play. It then alternates engine time with drags and touches. It
 * compares the fragment's position, and the positions of the spawned rail segments, against two
 * MovingRailStack instances filled from the same end waypoints.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MovingTests : GameTest
{
    /// <summary>
    /// Reads stack entries 0 through last inclusive, so last 5 gives six positions in stack order.
    /// </summary>
    static Vector3[] RailPoses(MovingRailStack stack, int last)
    {
        return Enumerable.Range(0, last + 1).Select(i => stack[i].pos).ToArray();
    }

    [Fact]
    public void ALitMovingFragmentGrowsItsRailsAndIsDraggedAlongThemUpToAClosedDoor()
    {
        Kit.Begin();
        ControlProxy control = Kit.Fragment(ControlType.MOVING).GetComponent<ControlProxy>();
        control.waypoints = Kit.Waypoints(new Vector3(100f, 30f, -200f), new Vector3(100f, 30f, 100f), new Vector3(100f, 30f, 200f));
        control.RightWPIndex = 1;
        // The door stands on the middle waypoint at z 100, which is what later holds the fragment
        // there.
        DoorObject door = Kit.Door(150f, 100f, control.waypoints[1]);
        SelectionProxy selection = control.gameObject.AddComponent<SelectionProxy>();
        selection.selectionParticles = Kit.Part<ParticleSystem>("selection", 100f, 0f, control);
        selection.selectors = Kit.Variants(control, 4);
        MovingRailsProxy rails = control.gameObject.AddComponent<MovingRailsProxy>();
        rails._pathSegmentGO = EngineHost.Prefab("Prefabs/RailSegment").transform;
        Kit.Play();
        Transform fragment = control.transform;

        // Not lit yet, it does not move; lit, its rails grow from it to both ends, and it waits.
        Build.Drag(fragment.position, fragment.position + new Vector3(0f, 0f, 50f));
        EngineHost.RunFor(1.3f);
        Build.Drag(fragment.position, fragment.position + new Vector3(0f, 0f, 50f));
        RenderTests.Near(new Vector3(100f, 30f, 0f), fragment.position);
        EngineHost.RunFor(1.5f);
        // Reference stacks built from the same fragment position: the left one runs toward
        // waypoint 0 and the right, with the ends reversed, toward waypoint 2.
        MovingRailStack left = new MovingRailStack(), right = new MovingRailStack();
        WaypointProxy[] ends = { control.waypoints[0], control.waypoints[2] };
        left.SetWayPoints(ends, fragment.position, 0);
        right.SetWayPoints(ends.Reverse().ToArray(), fragment.position, 0);
        Transform railRoot = GameObject.Find("RailSeg").transform;
        // A local function, so each call re-reads the live children of the segment root, sorted by
        // z.
        Vector3[] segments() => railRoot.Cast<Transform>().Select(t => t.position).OrderBy(p => p.z).ToArray();
        // Expects six entries from each stack, with the right ones reversed to match the z-sorted
        // segment list: twelve segments in all.
        Assert.Equal(RailPoses(left, 5).Concat(RailPoses(right, 5).Reverse()), segments());

        // Dragged, it is selected and follows the finger; the segments it passes go behind it.
        Build.Touch(fragment.position, TouchPhase.Began);
        Assert.True(control.isControlActive && selection.selectors[1].activeSelf);
        // The finger is at x 120, but the fragment stays at x 100 because it moves only along its
        // rail.
        Build.Touch(new Vector3(120f, 30f, 60f), TouchPhase.Moved);
        RenderTests.Near(new Vector3(100f, 30f, 60f), fragment.position);
        Assert.True(Build.HaloAt(fragment.position, 150f));
        // After a 60-unit move the split shifts by two: left now shows eight entries and right
        // four, still twelve in total.
        Assert.Equal(RailPoses(left, 7).Concat(RailPoses(right, 3).Reverse()), segments());

        // The door keeps it off its waypoint until the waypoint is let go; the last one ends the path.
        Build.Touch(new Vector3(100f, 30f, 150f), TouchPhase.Moved);
        // The finger is at z 150, yet the fragment stops at z 100, the blocked waypoint.
        RenderTests.Near(new Vector3(100f, 30f, 100f), fragment.position);
        Build.Touch(new Vector3(100f, 30f, 150f), TouchPhase.Ended);
        Assert.False(control.isControlActive || selection.selectors[1].activeSelf || Build.HaloAt(fragment.position, 150f));
        bool blockedWhenTold = false;
        // Captures isBlocked at the moment UnblockEvent fires, so the check below shows that the
        // event is raised before the flag clears.
        control.waypoints[1].UnblockEvent += () => blockedWhenTold = control.waypoints[1].isBlocked;
        door.Activate(true, null);
        EngineHost.RunFor(1f);
        Assert.True(blockedWhenTold && !control.waypoints[1].isBlocked);
        // The drag overshoots to z 280, but the fragment ends at z 200, the last waypoint, and its
        // left index has advanced to 1.
        Build.Drag(fragment.position, new Vector3(100f, 30f, 150f), new Vector3(100f, 30f, 280f));
        RenderTests.Near(new Vector3(100f, 30f, 200f), fragment.position);
        Assert.Equal(1, control.LeftWPIndex);
    }

    [Fact]
    public void APathNavigatorFollowsThePathSentToItAndARotatorSpinsClockwise()
    {
        PathNavigator navigator = new GameObject("navigator").AddComponent<PathNavigator>();
        navigator.transform.position = new Vector3(0f, 5f, 0f);
        // SendMessage reaches SetPath by name; the navigator jumps to the first point at once but
        // keeps its own y of 5.
        navigator.gameObject.SendMessage("SetPath", new[] { new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 100f), new Vector3(110f, 0f, 100f) });
        RenderTests.Near(new Vector3(10f, 5f, 0f), navigator.transform.position);
        // The path is 100 units along z and then 100 along x. z near 50 after 0.5 s and x near 60
        // after 1.5 s both fit about 100 units per second, so by 2.5 s it is at the end.
        EngineHost.RunFor(0.5f);
        Assert.InRange(navigator.transform.position.z, 45f, 55f);
        EngineHost.RunFor(1f);
        Assert.InRange(navigator.transform.position.x, 55f, 65f);
        EngineHost.RunFor(1f);
        RenderTests.Near(new Vector3(110f, 5f, 100f), navigator.transform.position);

        Rotator rotator = new GameObject("rotator").AddComponent<Rotator>();
        EngineHost.RunFor(1f);
        // 360 minus the z angle lying between 50 and 200 after one second means the z angle went
        // down, which is a clockwise spin.
        Assert.InRange(360f - rotator.transform.eulerAngles.z, 50f, 200f);
    }
}
