using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the live segment objects of one rail side next to the poses they may occupy;
/// _simpleTransforms is rebuilt by SetWayPoints, while _internalList only changes through push,
/// insert and pop.
/// </summary>
public class MovingRailStack {
	public class SimpleTransform {
		public Vector3 pos;
		public Quaternion rot;
		public Vector3 scale;
		public bool blocked;
		public SimpleTransform(Vector3 p, Quaternion r, Vector3 s) {
			this.pos = p;
			this.rot = r;
			this.scale = s;
			this.blocked = false;
		}
		public SimpleTransform(Vector3 p, Quaternion r, bool b) {
			this.pos = p;
			this.rot = r;
			this.scale = Vector3.one;
			this.blocked = b;
		}
		public SimpleTransform(Vector3 p, Quaternion r) {
			this.pos = p;
			this.rot = r;
			this.scale = Vector3.one;
			this.blocked = false;
		}
	}

	//Length of Segment-object in units
	private const float SEG_OBJECT_LENGHT = 38f;

	//Stack of Rail-segments objects (not list in the case of demand to get aware about the last pushed element)
	private List<Transform> _internalList = new List<Transform>();
	
	//List of Rail-segments Transforms (cached for restoring Rails-Objects bypassing path-segment objects)
	private List<SimpleTransform> _simpleTransforms = new List<SimpleTransform>(); 

	//Index of Rail-object where Moving-Rails-Origin was, when algorithm is launched
	private int _startIndex;

	//Update when pushing comes from insert
	private int _charge;

	public SimpleTransform this[int index] { get { return _simpleTransforms[index]; } }
	public int count { get { return _internalList.Count; } }
	public int length { get { return _simpleTransforms.Count; } }
	public int startIndex { get { return _startIndex; } set { _startIndex = value; } }

	public void PushAndAlign(Transform t) {
		_internalList.Add(t);
		
		// The slot index is the stack size plus the charge, which starts at startIndex and drops
		// by one per InsertToStart, so inserted segments keep pushed ones aligned to the cached
		// slots past the origin.
		int n = _internalList.Count + _charge;
		if (n < _simpleTransforms.Count) {
			t.position = _simpleTransforms[n].pos;
			t.rotation = _simpleTransforms[n].rot;
		} else t.Rotate(Vector3.up,180f);
	}
	public void Push(Transform t) {
		_internalList.Add(t);
	}
	public void InsertToStart(Transform t) {
		_internalList.Insert(0, t);
		_charge += -1;
	}
	
	public Transform Pop() {
		if (_internalList.Count > 0) {
			Transform res = _internalList[_internalList.Count-1];
			_internalList.RemoveAt(_internalList.Count-1);
			
			return res;
		} else return null;
	}
	
	public Transform Peek() {
		if (_internalList.Count > 0) {
			return _internalList[_internalList.Count-1];
		} else return null;
	}

	public void SetWayPoints(WaypointProxy[] wPts, Vector3 origin, int catchIndex) {
		_simpleTransforms.Clear();
		
		bool isBlocked;
		bool catched = false;
		int catchedSegIndex = 0;

		//Going thru different combinations of waypoints pairs to produce list of path-segments
		for (int i = 0; i < wPts.Length - 1; i++) {
			// Example: waypoints 100 units apart with a length of 38 give poses at 0, 38 and 76; a
			// fourth at 114 is skipped because 114 + 19 is not below 100.
			float segmentLength = Mathf.Abs((wPts[i].transform.position - wPts[i+1].transform.position).magnitude);
			Vector3 dir = (wPts[i+1].transform.position - wPts[i].transform.position).normalized;

			// A pose counts as blocked only when both waypoints of its span are blocked.
			isBlocked = wPts[i].isBlocked && wPts[i+1].isBlocked;

			//If length of path for some segments is more than one segment-Object
			if (segmentLength > SEG_OBJECT_LENGHT) {
				
				//Putting segments objects
				for (float l = 0f; l + SEG_OBJECT_LENGHT/2 < segmentLength; l+=SEG_OBJECT_LENGHT) {
					Vector3 pos = wPts[i].transform.position + dir*l;
					// Poses face back toward the previous waypoint, so a segment's forward points
					// against the walking direction.
					Quaternion rot = Quaternion.LookRotation(-dir, Vector3.up);
					_simpleTransforms.Add(new SimpleTransform(pos, rot, isBlocked));


					//Setting "lock" when wp intersects branch
					if (i == catchIndex && !catched) {
						Vector3 posToOrigin = (pos - origin).normalized;
						float dot = Vector3.Dot(dir, posToOrigin);
						
						//When we met segment-object after (or equal) intersection-wp (considering always one of segment object per branch is inserted after wp)
						if (dot > 0f || l + SEG_OBJECT_LENGHT > segmentLength) {
							_startIndex = catchedSegIndex - 1;
							_charge = _startIndex;
							catched = true;
						}
					}

					catchedSegIndex++;
				}

				//Handling situation when whole branches have no segment-object in middle and wp is at the beginning of them
				if (i == catchIndex && !catched) {
					_startIndex = catchedSegIndex - 1;
					_charge = _startIndex;
					catched = true;
				}
			}
		}
		
		//Handling the case where there is only one segment
		//Need to push ending segment-object, because there will be no such segment from generating algorithm above
		if (_simpleTransforms.Count == 1) {
			Vector3 dir = (wPts[wPts.Length-1].transform.position - wPts[0].transform.position).normalized;
			Vector3 pos = wPts[wPts.Length-1].transform.position;
			Quaternion rot = Quaternion.LookRotation(-dir, Vector3.up);
			_simpleTransforms.Add(new SimpleTransform(pos, rot, false));
		} 
	}

	public void UnblockAll() {
		for (int i = 0; i < _simpleTransforms.Count; i++) _simpleTransforms[i].blocked = false;
	}

}
