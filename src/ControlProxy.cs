using System;
using UnityEngine;

/// <summary>
/// Player control of a level object once it is activated: a tap on it raises
/// TouchEndedOnActivated_Event; a drag moves a MOVING object along its waypoints, stopping at
/// blocked ones and at the ends, or turns a ROTATING object's rotateTarget about the vertical.
/// The drag is read on the horizontal plane through the object, under the main camera.
/// </summary>
public class ControlProxy : InputListener
{
    public Transform rotateTarget;
    public WaypointProxy[] waypoints;
    /// <summary>
    /// The waypoints of the segment the object is on; they stay one apart.
    /// </summary>
    public int LeftWPIndex;
    public int RightWPIndex;

    /// <summary>
    /// A tap ended on the activated object.
    /// </summary>
    public event Action TouchEndedOnActivated_Event;
    public event Action<ControlType> ActivateControl_Event;
    public event Action<ControlType> DeactivateControl_Event;
    public event Action ControlAvalaible_Event;
    /// <summary>
    /// The object was dragged; it has moved already.
    /// </summary>
    public event Action<iPhoneTouch> TouchMoved_Event;

    [SerializeField]
    private ControlType _controlCaps = ControlType.STATIC;

    private bool _isAvailable;
    private bool _canMove = true;
    private bool _isTouched;
    private Vector3 _lastPoint;
    private Vector3 _grabOffset;

    /// <summary>
    /// How the player may control the object.
    /// </summary>
    public ControlType controlCaps
    {
        get { return _controlCaps; }
    }

    /// <summary>
    /// The movement axis for MOVING control: from the left waypoint to the right one.
    /// </summary>
    public Vector3 axis
    {
        get { return waypoints[RightWPIndex].transform.position - waypoints[LeftWPIndex].transform.position; }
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
        _isAvailable = true;
        SelectionProxy selection = GetComponent<SelectionProxy>();
        if (selection != null) selection.SetUp(_controlCaps, true);
        if (ControlAvalaible_Event != null) ControlAvalaible_Event();
    }

    /// <summary>
    /// Locks or unlocks moving, as while the rails grow.
    /// </summary>
    public void AllowMove(bool allow)
    {
        _canMove = allow;
    }

    protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true)
    {
        if (!_isAvailable || _isTouched) return;
        _isTouched = true;
        InputManager input = SingleScript<InputManager>.instance;
        input.TouchMoved_Event += TouchMovedHandler;
        input.TouchEnded_Event += TouchEndedHandler;

        SelectionProxy selection = GetComponent<SelectionProxy>();
        if (selection != null) selection.Select();
        if (_controlCaps == ControlType.MOVING || _controlCaps == ControlType.ROTATING)
        {
            isControlActive = true;
            _lastPoint = PlanePoint(t.position);
            _grabOffset = transform.position - _lastPoint;
            // A moving object leaves the batcher; the base pushes it back when control ends.
            RenderProxy render = GetComponent<RenderProxy>();
            if (render != null) render.RemoveFromBatcher();
        }
        if (ActivateControl_Event != null) ActivateControl_Event(_controlCaps);
    }

    private void TouchMovedHandler(iPhoneTouch t)
    {
        if (!isControlActive) return;
        Vector3 point = PlanePoint(t.position);
        if (_controlCaps == ControlType.ROTATING)
        {
            Vector3 from = _lastPoint - rotateTarget.position;
            Vector3 to = point - rotateTarget.position;
            float angle = (Mathf.Atan2(to.x, to.z) - Mathf.Atan2(from.x, from.z)) * Mathf.Rad2Deg;
            rotateTarget.rotation = Quaternion.AngleAxis(angle, Vector3.up) * rotateTarget.rotation;
        }
        else if (_canMove)
        {
            MoveAlong(point + _grabOffset);
        }
        else return;
        _lastPoint = point;
        GetComponent<HaloProxy>().UpdatePosition();
        SelectionProxy selection = GetComponent<SelectionProxy>();
        if (selection != null) selection.UpdateHaloPosition();
        SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
        if (TouchMoved_Event != null) TouchMoved_Event(t);
    }

    private void TouchEndedHandler(iPhoneTouch t)
    {
        InputManager input = SingleScript<InputManager>.instance;
        input.TouchMoved_Event -= TouchMovedHandler;
        input.TouchEnded_Event -= TouchEndedHandler;
        _isTouched = false;
        isControlActive = false;

        SelectionProxy selection = GetComponent<SelectionProxy>();
        if (selection != null && _controlCaps != ControlType.STATIC) selection.Deselect();
        if (DeactivateControl_Event != null) DeactivateControl_Event(_controlCaps);
        if (!input.hasMoved && TouchEndedOnActivated_Event != null) TouchEndedOnActivated_Event();
    }

    /// <summary>
    /// Moves to the point's place on the path. Past an end waypoint the object goes on to the next
    /// segment, unless that waypoint is blocked or the last one: there it stops.
    /// </summary>
    private void MoveAlong(Vector3 point)
    {
        float along = Vector3.Dot(point - waypoints[LeftWPIndex].transform.position, axis.normalized);
        if (along > axis.magnitude && !waypoints[RightWPIndex].isBlocked && RightWPIndex < waypoints.Length - 1)
        {
            LeftWPIndex++;
            RightWPIndex++;
        }
        else if (along < 0f && !waypoints[LeftWPIndex].isBlocked && LeftWPIndex > 0)
        {
            LeftWPIndex--;
            RightWPIndex--;
        }
        Vector3 left = waypoints[LeftWPIndex].transform.position;
        Vector3 target = left + axis.normalized * Mathf.Clamp(Vector3.Dot(point - left, axis.normalized), 0f, axis.magnitude);
        transform.position = new Vector3(target.x, transform.position.y, target.z);
    }

    /// <summary>
    /// The point under the screen position on the horizontal plane through the controlled object.
    /// </summary>
    private Vector3 PlanePoint(Vector2 screenPosition)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        float height = (rotateTarget != null ? rotateTarget : transform).position.y;
        return ray.GetPoint((height - ray.origin.y) / ray.direction.y);
    }
}
