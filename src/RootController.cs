/*
 * Waits until the TextureMover on this object stops, then adds a RenderProxy if SetUp asked for
 * batching and removes both the mover and this component.
 */
using UnityEngine;
using System.Collections;

public class RootController : CustomBehaviour {
	TextureMover _mover;
	bool _useBatching;
	
	private void Awake() {
		_mover = GetComponent<TextureMover>();
	}
	
	private void Start() {
		StartCoroutine( DefferedBathing() );
	}

	public void SetUp(bool useBatching) {
		_useBatching = useBatching;
	}
	
	private IEnumerator DefferedBathing() {
		while (_mover.isActive) yield return null;
		// SetUp must be called before the mover stops, or the default false skips batching.
		if (_useBatching) gameObject.AddComponent<RenderProxy>();
		Destroy(_mover);
		Destroy(this);
	}
}
