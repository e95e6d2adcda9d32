/*
 * Holds a waypoint's blocked flag; Unblock raises UnblockEvent before clearing it, so handlers
 * still see isBlocked as true.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SelectionProxy))]
public class WaypointProxy : CustomBehaviour {
	public event Action UnblockEvent;
	
	private bool _isBlocked;
	public bool isBlocked {
		get {
			return _isBlocked;
		}
	}
	
	public void Block() {
		_isBlocked = true;
	}
	
	public void Unblock() {
		if (UnblockEvent != null) UnblockEvent();
		_isBlocked = false;
	}
}
