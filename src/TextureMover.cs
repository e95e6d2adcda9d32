/*
 * Scrolls the main texture offset of the first material on each listed object. Move resets the
 * offsets and direction and starts Update adding speed times frame time along the chosen direction
 * to each object's starting offset. With nonzero maxcycles it stops once the offset passes
 * maxcycles units; with zero it never stops, which also keeps RootController waiting.
 */
using UnityEngine;

/// <summary>
/// Adds uv-moving animation to TextureMover
/// </summary>
public class TextureMover : CustomBehaviour {
	
	public UVMoveDirection moveDir = UVMoveDirection.UP;
	public float speed = 1f;
	public GameObject[] objects;
	public float maxcycles;
	public bool playOnAwake;
	
	
	private Vector2[] _startOffsets;
	
	Vector2 _maxOffset = Vector2.zero;
	Vector2 _movingVector = Vector2.zero;
	Vector2 _uvOffset = Vector2.zero;
	
	Material[] _cachedMats;
	
	protected bool _active;
	public bool isActive{get {return _active;}}

	int arr_size;
	private void Awake() {

		arr_size = objects.Length;
		_cachedMats = new Material[arr_size];
		for (int i = 0; i < arr_size; i++) 
			_cachedMats[i] = objects[i].GetComponent<Renderer>().materials[0];

		_startOffsets = new Vector2[arr_size];
		for (int i = 0; i < arr_size; i++) 
			_startOffsets[i] = _cachedMats[i].GetTextureOffset("_MainTex");
		
		if (playOnAwake) Move();
	}
	
	private void Update() {
		if (_active) {
			_uvOffset += _movingVector * speed * Time.deltaTime;
			// Example: UP with maxcycles 2 and speed 1 stops after about 2 seconds, clamped to
			// offset (0, 2).
			if (_uvOffset.magnitude > _maxOffset.magnitude && maxcycles != 0) {
				_uvOffset = _maxOffset;
				_active = false;
			}
			
			for (int i = 0; i < arr_size; i++) {
				if (_cachedMats[i] != null) _cachedMats[i].SetTextureOffset("_MainTex", _uvOffset + _startOffsets[i]);
			}
		}
	}
	
	private void Reset() {
		_maxOffset = Vector2.zero;
		_movingVector = Vector2.zero;
		_uvOffset = Vector2.zero;
		
		SwitchMoveDirection();
		ResetStartOffsets();
		
		// Must come after SwitchMoveDirection, which sets the vector this scales.
		_maxOffset = _movingVector * maxcycles;
	}

	void ResetStartOffsets() {
		for (int i = 0; i < arr_size; i++) {
			if (_cachedMats[i] != null) _cachedMats[i].SetTextureOffset("_MainTex", _startOffsets[i]);
		}
	}
	
	private void SwitchMoveDirection() {
		switch(moveDir) {
		case UVMoveDirection.RIGHT:
			_movingVector = Vector2.right;
			break;
		case UVMoveDirection.LEFT:
			_movingVector = -Vector2.right;
			break;
		case UVMoveDirection.DOWN:
			_movingVector = -Vector2.up;
			break;
		case UVMoveDirection.UP:
			_movingVector = Vector2.up;
			break;
		}
	}
	
	public void Move() {
		Reset();
		_active = true;
	}
}
