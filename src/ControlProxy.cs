using System;
using UnityEngine;

/// <summary>
/// Player control of a level object: moving along waypoints, rotating or teleporting.
/// </summary>
public class ControlProxy : CustomBehaviour
{
    public Transform rotateTarget;
    public WaypointProxy[] waypoints;
    public int LeftWPIndex;
    public int RightWPIndex;

    /// <summary>
    /// A tap ended on the activated object.
    /// </summary>
    public event Action TouchEndedOnActivated_Event;
    public event Action<ControlType> ActivateControl_Event;
    public event Action<ControlType> DeactivateControl_Event;
    public event Action ControlAvalaible_Event;
    public event Action<iPhoneTouch> TouchMoved_Event;

    public ControlType controlCaps
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// The movement axis for MOVING control.
    /// </summary>
    public Vector3 axis
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// True while the player drags or rotates this object.
    /// </summary>
    public bool isControlActive
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// Enables player control once the object is activated.
    /// </summary>
    public void activateByParent()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void AllowMove(bool allow)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
