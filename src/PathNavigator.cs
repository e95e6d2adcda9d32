/*
 * Moves this object through a list of points on the horizontal plane, keeping its own height.
 * SetPath snaps it to the first point and starts a coroutine that steps toward the next point at
 * Speed units per second. Each leg ends when the distance travelled from the leg's start reaches
 * the leg's length; ChooseTarget then starts the next leg or, after the last point, snaps onto it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathNavigator : CustomBehaviour {
	
	public enum MoveDirection{
		UP,
		UP_RIGHT,
		RIGHT,
		DOWN_RIGHT,
		DOWN,
		DOWN_LEFT,
		LEFT,
		UP_LEFT
	}
	
	private Vector3[] _pathArray;
	
	private Vector3 _prevWP;
	private Vector3 _nextWP;
	
	private int _nextWPIndex;
	
	private float _comparer;
	public float Speed = 100f;
	
	private void SetPath(Vector3[] pathArray) {
		
		_pathArray = pathArray;
		
		Vector3 startWayPoint = _pathArray[0];
		transform.position = new Vector3(startWayPoint.x, transform.position.y, startWayPoint.z);
		
		_nextWPIndex = 1;
		_nextWP = _pathArray[_nextWPIndex];
		
		StartCoroutine(MoveCharacterCor());
	}
	
	IEnumerator MoveCharacterCor() {
		
		// The object keeps its height on the way too.
		_nextWP.y = transform.position.y;
		// Target height was set to the current height first, so this leg length and the progress
		// check ignore height.
		_comparer = (_nextWP - transform.position).magnitude;
		_prevWP = transform.position;
		
		while ((transform.position - _prevWP).magnitude < _comparer){
			transform.position = Vector3.MoveTowards(transform.position, _nextWP, Time.deltaTime * Speed);
			yield return new WaitForEndOfFrame();
		}
		ChooseTarget();
		
	}
	
	
	
	void ChooseTarget (){
		//Clamping to float lack of precision
		if ((_nextWPIndex < _pathArray.Length - 1)) {
			
			_nextWPIndex++;
			_nextWP = _pathArray[_nextWPIndex];
			StartCoroutine(MoveCharacterCor());
			
		} else {
			
			transform.position = new Vector3(_nextWP.x, transform.position.y, _nextWP.z);
		}
	}
}
