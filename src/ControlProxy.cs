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

    [SerializeField]
    private ControlType _controlCaps = ControlType.STATIC;

    /// <summary>
    /// How the player may control the object.
    /// </summary>
    public ControlType controlCaps
    {
        get { return _controlCaps; }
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
    public bool isControlActive { get; private set; }

    /// <summary>
    /// Enables player control once the object is activated.
    /// </summary>
    public void activateByParent()
    {
        if (ControlAvalaible_Event != null) ControlAvalaible_Event();
    }

    public void AllowMove(bool allow)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
