/*
 * Relays activation to its targets once a configured set of buttons is all pressed. Presses are
 * collected without duplicates; after each press targets are activated if the pressed set equals
 * the configured list, and after each release they are deactivated unless it still does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TransparentButtonAggregator : ButtonTarget {
	public ButtonTarget[] targets;
	public List<ButtonObject> activators;
	private int _nActivators;

	public override LevelObjectTypes objectType { get { return LevelObjectTypes.TRANSPARENT_AGGREGATOR; } }

	List<ButtonObject> _activeActivators = new List<ButtonObject>();

	protected override void PostConstructObject () {
		// Counted once at construction, so later changes to the activators list are not seen by
		// the size check.
		_nActivators = activators.Count;
	}

	public override void Activate (bool state, ButtonObject activator) {
		if (state) {
			// A repeated press by the same activator is ignored and triggers no second activation.
			if (!_activeActivators.Contains(activator)) {
				_activeActivators.Add(activator);
				CheckActivation();
			}
		} else {
			_activeActivators.Remove(activator);
			CheckDeactivation();
		} 
	}

	void CheckActivation () {
		bool check = true;
		// Targets fire only when the set of pressed activators is exactly the configured list,
		// compared as sequences sorted by instance id, so the order of pressing does not matter.
		if (!(_nActivators == _activeActivators.Count && 
		      _activeActivators.OrderBy(t=>t.GetInstanceID()).SequenceEqual(activators.OrderBy(t=>t.GetInstanceID())))) 
		{
			check = false;
		}


		if (check)
			for (int i = 0; i < targets.Length; i++) targets[i].Activate(true, null);
	}

	void CheckDeactivation () {
		bool check = true;
		
		// Deactivation is sent after every release that leaves the set incomplete, whether or not
		// the targets were activated.
		if (_nActivators == _activeActivators.Count
		    && _activeActivators.OrderBy(t=>t.GetInstanceID()).SequenceEqual(activators.OrderBy(t=>t.GetInstanceID()))) 
		{
			check = false;
		}

		if (check)
			for (int i = 0; i < targets.Length; i++) targets[i].Activate(false, null);
	}


}
