/*
 * Moves a group of child objects while a button keeps it switched on. It either spins them around
 * the world up axis or slides them along a chain of waypoints. Activate sets the state and the
 * halo sizes. Update runs Move each frame while moving and Freeze while paused at a turn. Move
 * steps along the segment between the current left and right waypoints, whose box and axis
 * CalculatePath and the _axis assignments keep in step. After every step the halos follow the
 * children and a new beam event is raised.
 */
using UnityEngine;
using System.Linq;

public class ComplexTargetObject : ButtonTarget, IGestalt {

    /// <summary>
    /// FLANK is the pause after reaching the end of the usable path, before moving back the other
    /// way.
    /// </summary>
    private enum MovingState { IDLE, MOVE, FLANK }
    public enum MovingType { ROTATE, MOVE }

    /// <summary>
    /// Readonly with no initializer, so it stays 0; halos use it while off and MAX_HALO_SIZE while
    /// on.
    /// </summary>
    private readonly float MIN_HALO_SIZE;
    private readonly float MAX_HALO_SIZE = 200.0f;
    private readonly float FREEZE_TIME = 1.0f;

    public MovingType movingType;
    private MovingState _movingSate;

    private Transform[] _children;
    private RenderProxy[] _renders;
    private HaloProxy[] _haloProxies;
    private RectangularRenderNode[] _artifHalos;

    private float _curTime;

    public WaypointProxy[] waypoints;

    /// <summary>
    /// Indexes into waypoints for the current segment; Move shifts both by one together, so the gap
    /// between them stays as set in the scene.
    /// </summary>
    public int RightWPIndex = 0;
    public int LeftWPIndex;

    private WaypointProxy _rightWP;
    private WaypointProxy _leftWP;

    private Vector3 _axis;

    /// <summary>
    /// Axis-aligned box of the current segment in x and z, rebuilt by CalculatePath; y is never
    /// bounded.
    /// </summary>
    private float _maxX;
    private float _maxZ;
    private float _minX;
    private float _minZ;

    /// <summary>
    /// Starts false, so the first MOVE steps toward the left waypoint.
    /// </summary>
    private bool _isMovingForward;

    public override LevelObjectTypes objectType {
        get { return LevelObjectTypes.COMPLEX_TARGET; }
    }

    protected override void PreConstructObject() {
        GetComponent<Renderer>().enabled = false;
    }

    protected override void LateConstructObject() {
        _children = transform.GetTopChildren();
        _renders = GetComponentsInChildren<RenderProxy>();
        _haloProxies = GetComponentsInChildren<HaloProxy>();

        // One artificial halo per top-level child, paired by index; Move later sets halo i to
        // child i's position.
        _artifHalos = new RectangularRenderNode[_children.Length];
        for (int i = 0; i < _artifHalos.Length; i++) {
            _artifHalos[i] = new RectangularRenderNode(_children[i].position);
            _artifHalos[i].SetSize(MIN_HALO_SIZE);
            _artifHalos[i].SetDirection(_children[i].forward);
        }

        // Snaps the start position onto the segment: first into its box, then onto the line
        // through both waypoints.
        if (movingType == MovingType.MOVE) {
            _leftWP = waypoints[LeftWPIndex];
            _rightWP = waypoints[RightWPIndex];

            CalculatePath(LeftWPIndex, RightWPIndex);
            _axis = _rightWP.transform.position - _leftWP.transform.position;

            ClampPositionByWP(transform.position);
            ClampPositionByAxis();
        }
    }

    public override void Activate(bool state, ButtonObject activator = null) {
        if (state) {
            _movingSate = MovingState.MOVE;
            for (int i = 0; i < _renders.Length; i++) {
                _renders[i].RemoveFromBatcher();
            }
            for (int i = 0; i < _artifHalos.Length; i++) {
                _artifHalos[i].SetSize(MAX_HALO_SIZE);
            }
        }
        else {
            _movingSate = MovingState.IDLE;
            for (int i = 0; i < _renders.Length; i++) {
                _renders[i].PushToBatcher();
            }
            for (int i = 0; i < _artifHalos.Length; i++) {
                _artifHalos[i].SetSize(MIN_HALO_SIZE);
            }
        }
    }

    private void Update() {
        switch (_movingSate) {
            case MovingState.MOVE:
                Move();
                break;
            case MovingState.FLANK:
                Freeze();
                break;
        }
    }

    /// <summary>
    /// Counts frame time until FREEZE_TIME passes, then resumes MOVE and resets the timer; at 0.02
    /// s frames that is about 50 frames.
    /// </summary>
    private void Freeze() {
        if (_curTime >= FREEZE_TIME) {
            _movingSate = MovingState.MOVE;
            _curTime = 0.0f;
        } else {
            _curTime += Time.deltaTime;
        }
    }

    private void Move() {
        if (movingType == MovingType.ROTATE) {
            // speed is degrees per second here, and this branch never reverses or pauses.
            transform.Rotate(Vector3.up, speed * Time.deltaTime);
        } else {
            var directionMultiplier = _isMovingForward ? 1 : -1;
            var oldPosition = transform.position;
            var direction = _rightWP.transform.position - _leftWP.transform.position;
            // Signed step along the segment; e.g. speed 50 at 0.02 s gives a step of length 1.
            var delta = direction.normalized * speed * directionMultiplier * Time.deltaTime;
            // The box clamp stops an overshoot at the segment's end instead of carrying past the
            // waypoint.
            ClampPositionByWP(oldPosition + delta);
            if (_isMovingForward) {
                // Move to the next segment when this step is longer than what is left to the right
                // waypoint, e.g. step 1 with 0.8 left; at a blocked or last waypoint, turn back
                // after a FLANK pause instead.
                if (delta.magnitude > Vector3.Distance(oldPosition, _rightWP.transform.position)) {
                    if (!_rightWP.isBlocked && RightWPIndex < waypoints.Length - 1) {
                        CalculatePath(++LeftWPIndex, ++RightWPIndex);
                        _axis = _rightWP.transform.position - _leftWP.transform.position;
                    } else {
                        _isMovingForward = !_isMovingForward;
                        _movingSate = MovingState.FLANK;
                    }
                }
            } else {
                // Same test toward the left waypoint, turning back at index 0 or a blocked
                // waypoint.
                if (delta.magnitude > Vector3.Distance(_leftWP.transform.position, oldPosition)) {
                    if (!_leftWP.isBlocked && LeftWPIndex > 0) {
                        CalculatePath(--LeftWPIndex, --RightWPIndex);
                        _axis = _rightWP.transform.position - _leftWP.transform.position;
                    } else {
                        _isMovingForward = !_isMovingForward;
                        _movingSate = MovingState.FLANK;
                    }
                }
            }
        }
        for (int i = 0; i < _artifHalos.Length; i++) {
            _artifHalos[i].SetPosition(_children[i].position);
        }
        for (int i = 0; i < _haloProxies.Length; i++) {
            _haloProxies[i].UpdatePosition();
        }
        // Raised on every moving frame, for both movement types.
        SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
    }

    /// <summary>
    /// Clamps only x and z to the current box and writes the result straight to the transform.
    /// </summary>
    private void ClampPositionByWP(Vector3 v) {
        v.x = v.x > _maxX ? _maxX : v.x;
        v.x = v.x < _minX ? _minX : v.x;
        v.z = v.z > _maxZ ? _maxZ : v.z;
        v.z = v.z < _minZ ? _minZ : v.z;
        transform.position = v;
    }

    /// <summary>
    /// Removes the part of the offset from the left waypoint that lies off the axis; e.g. left
    /// (0,0,0), right (10,0,0) and position (3,0,2) give (3,0,0).
    /// </summary>
    private void ClampPositionByAxis() {
        var dif = transform.position - _leftWP.transform.position;
        var project = Vector3.Project(dif, _axis);
        var delta = project - dif;
        transform.position += delta;
    }

    /// <summary>
    /// Callers must set _axis afterwards and keep both indexes inside the array.
    /// </summary>
    private void CalculatePath(int leftWP, int rightWP) {
        _leftWP = waypoints[leftWP];
        _rightWP = waypoints[rightWP];
        _maxX = Mathf.Max(_leftWP.transform.position.x, _rightWP.transform.position.x);
        _minX = Mathf.Min(_leftWP.transform.position.x, _rightWP.transform.position.x);
        _maxZ = Mathf.Max(_leftWP.transform.position.z, _rightWP.transform.position.z);
        _minZ = Mathf.Min(_leftWP.transform.position.z, _rightWP.transform.position.z);
    }

}
