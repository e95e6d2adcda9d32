/*
 * Plays a door's open animation forward or in reverse when a button switches it, and blocks its
 * listed waypoints from construction on. While the animation plays, a beam event is raised every
 * frame, and once more after it ends, so beams are recast against the moving door.
 */
using System.Collections;
using UnityEngine;

public class DoorObject : ButtonTarget {
	
	public WaypointProxy[] dependWaypoints;
	public AnimationProxy animModel;
	
	public override LevelObjectTypes objectType {
		get { return LevelObjectTypes.DOOR; }
	}
	
	protected override void PostConstructObject() {
		_haloProxy.Activate_Event += ActivationCompleteEventWrapper;
		_haloProxy.Deactivate_Event += DeactivationCompleteEventWrapper;
		blockWaypoints();
	}
	
	public override void Activate(bool state, ButtonObject activator) {
		// Leaves the batcher before either animation plays; closing also glows the halo down.
		if(useBatching) {
			_renderProxy.RemoveFromBatcher();
		}
		if(state) {
			animModel.playClip("open");
			SoundManager.PlaySound(this, "DoorOpen");
		} else {
			_haloProxy.GlowDown();
			animModel.playClip("open", AnimPlayMode.REVERSE);
			SoundManager.PlaySound(this, "DoorClose");
		}
		StartCoroutine(WhileOpening());
	}
	
	public override void GlowUp() {
		_haloProxy.GlowUp();
	}
	
	public void AfterAnimation() {
		// The halo stays lit if the door is unfixable.
		if (!_isUnfixable) {
			_haloProxy.GlowDown ();
		}
	}
	
	IEnumerator WhileOpening() {
		while(animModel.isPlaying) {
			SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
			yield return null;
		}
		SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
	}
	
	public void blockWaypoints() {
		foreach(WaypointProxy o in dependWaypoints) {
			o.Block();
		}
	}
	public void unblockWaypoints() {
		foreach(WaypointProxy o in dependWaypoints) {
			o.Unblock();
		}
	}
}
