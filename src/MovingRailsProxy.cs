/*
 * Grows two rail stacks out from this object along the control's waypoints, then hands segment
 * objects between them as the origin is dragged. Awake acts only for moving controls: it fills
 * both stacks from the first and last waypoints, draws a furrow through all waypoints and
 * subscribes to two control events. When control becomes available, movement is locked and one
 * coroutine per stack spawns and slides segments into place while a third stretches the halo
 * between the newest segment on each side. Touch moves later pop segments the origin has passed
 * and align them into the other stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ControlProxy))]
public class MovingRailsProxy : CustomBehaviour {
	private enum StackChoice {LEFT, RIGHT}

	//Stacks to traverse way-points
	private MovingRailStack _leftRail = new MovingRailStack();
	private MovingRailStack _rightRail = new MovingRailStack();

	/// <summary>
	/// Indexed by (int)StackChoice; each ExpandRail coroutine sets its own flag, so isInMotion
	/// stays true until both stacks finish growing.
	/// </summary>
	private bool[] _isInMoition = new bool[Enum.GetValues(typeof(StackChoice)).Length];
	public bool isInMotion { get { return _isInMoition[0] || _isInMoition[1]; } }
	
	//Segment-objects length growth speed
	private const float GROWING_SPEED = 400f;
	
	//parent for all rails to keep them clean
	private static Transform _rail;
	
	//Awkward copy of Way-Points --> :)
	private WaypointProxy[] _wayPointsProxies;
	
	//Initial object to be growth to full Rails
	public Transform _pathSegmentGO;

	//Base thing to rotate at start
	public Transform _baseModel;

	//Objects pool to make growth smoother
	private Stack<Transform> _objPool;

	private BeamHaloRenderNode _haloRenderNode;
	private ControlProxy _control;

	private Transform _leftSideSeg, _rightSideSeg;

	private void Awake(){
		// Starts as a zero-length shape at this object's position; ExpandRailHalo reshapes it
		// while the rails grow.
		_haloRenderNode = new BeamHaloRenderNode( new Vector3[] { transform.position, transform.position }, 80f);


		_control = GetComponent<ControlProxy>();

		// For any other control type nothing is set up and _wayPointsProxies stays null.
		if (_control.controlCaps == ControlType.MOVING) {
			
			//Initialization of Stags to traverse way-points
			_control.ControlAvalaible_Event += ControlAvalaibleHandler;
			_control.TouchMoved_Event += TouchMovedHandler;
			// Must run before CreateFurrow, which reads the _wayPointsProxies array filled here.
			SetUpRailsWithTwoWP();
			CreateFurrow();
		}
	}

	/// <summary>
	/// Builds the waypoints in order and reversed; the right stack's catch index is mirrored into
	/// the reversed array, e.g. with 5 waypoints and RightWPIndex 3 it becomes 5-1-3 = 1, the same
	/// waypoint.
	/// </summary>
	private void SetUpRails(){
		_wayPointsProxies = _control.waypoints;

		int wpsCount = _wayPointsProxies.Length;

		WaypointProxy[] rightRail = new WaypointProxy[wpsCount];
		for (int i = 0; i < wpsCount; i++) rightRail[i] = _wayPointsProxies[i];

		WaypointProxy[] leftRail = new WaypointProxy[wpsCount];
		for (int i = 0; i < wpsCount; i++) leftRail[i] = _wayPointsProxies[wpsCount-1-i];
		
		Vector3 originPoint = MathExt.ProjectPointToLine(rightRail[_control.LeftWPIndex].transform.position, rightRail[_control.RightWPIndex].transform.position, transform.position);
		_leftRail.SetWayPoints(rightRail, originPoint,_control.LeftWPIndex);
		
		_rightRail.SetWayPoints(leftRail, originPoint, wpsCount-1-_control.RightWPIndex);
		
		//Rotating base cylinder
		if (_baseModel != null) {
			Vector3 dir = (_wayPointsProxies[_control.LeftWPIndex].transform.position - _wayPointsProxies[_control.RightWPIndex].transform.position).normalized;
			_baseModel.rotation = Quaternion.LookRotation(dir, Vector3.up);
		}
	}

	/// <summary>
	/// Uses only the first and last waypoints, so each stack gets one pair, one forward and one
	/// reversed, and the catch index 0 is that single pair.
	/// </summary>
	private void SetUpRailsWithTwoWP(){
		_wayPointsProxies = _control.waypoints;
		
		WaypointProxy[] rightRail = new WaypointProxy[2] { _wayPointsProxies[0], _wayPointsProxies[_wayPointsProxies.Length-1] };
		WaypointProxy[] leftRail = new WaypointProxy[2] { _wayPointsProxies[_wayPointsProxies.Length-1], _wayPointsProxies[0] };
		
		Vector3 originPoint = MathExt.ProjectPointToLine(rightRail[0].transform.position, leftRail[0].transform.position, transform.position);
		
		_leftRail.SetWayPoints(rightRail, originPoint, 0);
		_rightRail.SetWayPoints(leftRail, originPoint, 0);
		//Rotating base cylinder
		if (_baseModel != null) {
			Vector3 dir = (_wayPointsProxies[0].transform.position - _wayPointsProxies[_wayPointsProxies.Length-1].transform.position).normalized;
			_baseModel.rotation = Quaternion.LookRotation(dir, Vector3.up);
		}
	}
	
	//Behavior when some waypoint is selected / deselected
	private void UpdateOriginPosition(){
		// Skipped while either stack is still growing so segments are not moved mid-animation;
		// each AbsorbSegment call moves at most one segment, so the loops run until neither top
		// segment faces the origin.
		if (!isInMotion) {
			while (AbsorbSegment(_leftRail, _rightRail)) continue;
			while (AbsorbSegment(_rightRail, _leftRail)) continue;
			
			//Rotating base cylinder
			if (_baseModel != null) {
				Vector3 dir = (_wayPointsProxies[_control.LeftWPIndex].transform.position - _wayPointsProxies[_control.RightWPIndex].transform.position).normalized;
				_baseModel.rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}
	}

	/// <summary>
	/// Returns true when the top segment of railForDel has the origin in front of its forward axis;
	/// that segment is moved onto railForFill.
	/// </summary>
	private bool AbsorbSegment(MovingRailStack railForDel, MovingRailStack railForFill) {
		//Getting top rail of the stack to delete from
		bool isPopped = false;
		if (railForDel.count != 0) {
			Transform topRail = railForDel.Peek();
			Vector3 posToOrigin = (transform.position - topRail.position).normalized;
			float dot = Vector3.Dot(posToOrigin, topRail.forward);
			
			//Means that origin-sphere was moved on left hand side 
			if (dot > 0) {
				Transform popped = railForDel.Pop();
				// PushAndAlign snaps it to the receiving stack's cached slot, or turns it 180
				// degrees when the slot index runs past the cached list.
				railForFill.PushAndAlign(popped);
				isPopped = true;
			}
		}
		
		return isPopped;
	}

	private void ControlAvalaibleHandler(){
		// Movement stays locked until the second ExpandRail coroutine finishes.
		_control.AllowMove(false);
		StartCoroutine(ExpandRail(StackChoice.LEFT));
		StartCoroutine(ExpandRail(StackChoice.RIGHT));
		StartCoroutine(ExpandRailHalo());
	}

	private IEnumerator ExpandRail(StackChoice stackChoice) {
		_isInMoition[(int)stackChoice] = true;

		MovingRailStack stack;
		if (stackChoice == StackChoice.LEFT) {
			stack = _leftRail;
		} else {
			stack = _rightRail;
		}
		
		int startIndex = stack.startIndex;
		
		int expandedCount = 0;
		// Runs startIndex+1 times with curIndex counting down, e.g. startIndex 3 gives slots 3, 2,
		// 1, 0.
		while (expandedCount <= startIndex) {
			
			
			int curIndex = startIndex - expandedCount;
			//Means that rail growth is just started
			
			if (curIndex == stack.length - 1) {
				Vector3 initPos = stack[curIndex].pos;
				Vector3 dir = stack[curIndex-1].pos - initPos;
				
				Transform newSegObj = Instantiate(_pathSegmentGO, initPos, Quaternion.LookRotation(dir, Vector3.up)) as Transform;
				newSegObj.name = "RailSegment_"+stackChoice.ToString().ToLower() +expandedCount+"_non-moving";
				
				if (!_rail) _rail = new GameObject("RailSeg").transform;
				newSegObj.transform.parent = _rail;
				
				expandedCount++;
				
				if (stackChoice == StackChoice.LEFT)  _leftSideSeg = newSegObj;  else  _rightSideSeg = newSegObj;
				
				// InsertToStart also lowers the stack's charge, which shifts the slot that later
				// PushAndAlign calls pick.
				stack.InsertToStart(newSegObj);

			} else {
				//Getting initial points (origin point to calculate lenght)
				Vector3 initPos = stack[curIndex+1].pos;
				Vector3 dir = stack[curIndex].pos - initPos;
				float pathLength = dir.magnitude;
				dir = dir.normalized;
				
				
				//Creating Segment-object
				Transform newSegObj = Instantiate(_pathSegmentGO, initPos, Quaternion.identity) as Transform;
				
				newSegObj.name = "RailSegment_"+stackChoice.ToString().ToLower() +"_"+expandedCount;
				
				if (!_rail) _rail = new GameObject("RailSeg").transform;
				newSegObj.transform.parent = _rail;
				
				expandedCount++;
				
				if (stackChoice == StackChoice.LEFT)  _leftSideSeg = newSegObj;  else  _rightSideSeg = newSegObj;
				
				//Expanding segment
				stack.InsertToStart(newSegObj);
				newSegObj.rotation = Quaternion.LookRotation(dir, Vector3.up);
				while (true) {
					// Moves GROWING_SPEED units per second; at 60 fps that is about 6.7 units a
					// frame, so a 38-unit gap takes about 6 frames.
					Vector3 newPos = newSegObj.position + dir * (GROWING_SPEED * Time.deltaTime);
					// An overshooting step is replaced by an exact snap to the target slot.
					if ((newPos - initPos).magnitude < pathLength) {
						newSegObj.position = newPos;
					} else {
						newSegObj.position = stack[curIndex].pos;
						break;
					}

					yield return null;
				}
				
				// Growth used a rotation facing along the travel direction; the cached slot
				// rotation replaces it once the segment arrives.
				newSegObj.position = stack[curIndex].pos;
				newSegObj.rotation = stack[curIndex].rot;


				yield return null;
			}
		}

		_isInMoition[(int)stackChoice] = false;
		// Only whichever stack finishes last gives movement back to the control.
		if (!isInMotion) _control.AllowMove(true);
	}

	private void TouchMovedHandler(iPhoneTouch t){
		UpdateOriginPosition();
	}

	private void SwitchRailHalo(bool on){
		_haloRenderNode.SetVisible(on);
	}

	private void CreateFurrow(){
		Vector3[] wayPoints = new Vector3[_wayPointsProxies.Length];

		for (int i = 0; i < wayPoints.Length; i++) {
			wayPoints[i] = _wayPointsProxies[i].transform.position;
		}

		// The render node is built and not stored.
		new SplineRenderNode(wayPoints, Resources.Load("Materials/RailFurrow") as Material, 60f, 0f, -1f);
	}

	private IEnumerator ExpandRailHalo(){
		Vector3 rightPos = transform.position;
		Vector3 leftPos = transform.position;

		// Each end falls back to this object's position until its side has spawned a segment.
		while (isInMotion) {
			if (_leftSideSeg != null) leftPos = _leftSideSeg.position;
			if (_rightSideSeg != null) rightPos = _rightSideSeg.position;
			_haloRenderNode.SetShape( new Vector3[] { rightPos, leftPos } );
			yield return null;
		}
	}
}
