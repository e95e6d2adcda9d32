/*
 * Shows and hides selection effects for a waypoint according to its control type. SetUp must run
 * before Select, since it creates the halo for non-static controls and subscribes deselection to
 * level completion.
 */
using UnityEngine;

[RequireComponent(typeof(ControlProxy))]
public class SelectionProxy : CustomBehaviour {
	public ParticleSystem selectionParticles;
	public ParticleSystem staticParticles;
	public GameObject[] selectors;
	public float selectedDelta = 0.3f;
	
	private ControlType _currentControl;
	private bool _needSelector;

	private RectangularRenderNode _halo;

	private static bool _firstLevelClick;
	
	public void SetUp(ControlType currentControl, bool needSelector) {
		// Static, so every instance's SetUp re-arms it and it is shared by all instances: the
		// first non-static Select afterwards plays no sound and clears it.
		_firstLevelClick = true;

		_needSelector = needSelector;
		_currentControl = currentControl;

		if (_currentControl != ControlType.STATIC) {
			_halo = new RectangularRenderNode(transform.position);
			_halo.SetSize(0f);
		}

		SingleScript<GameManager>.instance.LevelComplete_Event += LevelCompleteHandler;
	}
	
	public void Select() {
		
		if (_needSelector) {
			if (_currentControl != ControlType.STATIC) {
				_halo.SetSize(150f);
				// The selectors array is indexed by the control type's integer value, so it needs
				// one entry per type up to the largest used.
				selectors[(int)_currentControl].SetActive(true);
				selectionParticles.enableEmission = true;
				selectionParticles.Play();

				if (!_firstLevelClick) {
					SoundManager.PlaySound(this, "Select");
				} else _firstLevelClick = !_firstLevelClick;

			} else {
				staticParticles.enableEmission = true;
				staticParticles.Play();
				
				SoundManager.PlaySound(this, "StaticPoo");
			}
		}
	}
	
	public void Deselect() {
		if (_halo != null) _halo.SetSize(0f);
		selectors[(int)_currentControl].SetActive(false);
		
	}
	
	public void SetRotationTo(Vector3 direction) {
		transform.rotation = Quaternion.LookRotation(direction);
	}

	public void UpdateHaloPosition() {
		_halo.SetPosition(transform.position);
	}

	void LevelCompleteHandler(){
		// Static and teleportation controls are left as they are on level completion.
		if (_currentControl != ControlType.STATIC && _currentControl!= ControlType.TELEPORTATION) Deselect();
	}
}
