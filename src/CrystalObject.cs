/*
 * Redirects beams that hit a crystal according to its current mode. As a mirror it reflects them
 * off the hit normal. As a prism it splits one received beam into two horizontal outputs behind a
 * shield. In any other mode it passes them straight through, shifted by the distance crossed
 * inside. Incoming beams are kept in _beamsPool, and StartBeam, ProcessBeam and ReleaseBeam each
 * dispatch on availableModes[_mode]. A touch on the activated crystal cycles the mode, releasing
 * every pooled beam under the old mode and restarting it under the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrystalObject : BeamReciever {

	public enum CrystalMode { TRANSPARENT, MIRROR, PRISM, };
	private const float ANGLE_ACCURACY_DEG = 15.0f;
	private const float _surfaceThickness = 1.0f;
		
	public AnimationProxy animModel;
	public AnimationProxy animModelCollider;
	public AnimationProxy animStatic;
	public ParticleSystem controlTutor;
	public CrystalMode[] availableModes;
	public float refractorValueDeg;

	/// <summary>
	/// The shield is 110 units across and sits 20 units along world -z from the crystal.
	/// </summary>
	public override float shieldSize {
		get { return 110.0f; }
	}
	
	public override Vector3 shieldOffset {
		get { return new Vector3(0.0f, 0.0f, -20.0f); }
	}
	
	/// <summary>
	/// Index into availableModes, not a CrystalMode value.
	/// </summary>
	private int _mode = 0;
	private BeamShield _shield;

	public Transform surface1;
	public Transform surface2;
	public Transform prismHeadPoint;
	public Transform activationCollider;
	public List<GameObject> transparentModeModel = new List<GameObject>();
	public List<GameObject> mirrorModeModel = new List<GameObject>();
	public List<GameObject> prismModeModel = new List<GameObject>();
	public List<GameObject> refractorModeModel = new List<GameObject>();
	
	/// <summary>
	/// Indexed by CrystalMode value: 0 transparent, 1 mirror, 2 prism; refractorModeModel is not
	/// among them.
	/// </summary>
	private List<GameObject>[] _modeModels;
	
	private Transform _outputSurface;
	private Vector3 _outputOrigin1;
	private Vector3 _outputOrigin2;

	/// <summary>
	/// Initialized true; the prism only splits while it is set.
	/// </summary>
	private bool _isGrownUp = true;

	private BeamObject _recievedBeam;
	private BeamObject _outputBeam1;
	private BeamObject _outputBeam2;

	private List<BeamObject> _beamsPool = new List<BeamObject>();

	public override LevelObjectTypes objectType {
		get { return LevelObjectTypes.CRYSTAL; }
	}

	public bool isProcessingNow {
		get { return _outputBeam1 != null && _outputBeam2 != null; }
	}

	public BeamObject anyOutBeam {
		get { return _outputBeam1; }
	}
	
	protected override void PostConstructObject() {
		GameObject so = Instantiate(Resources.Load("Prefabs/BeamShield"), transform.position + shieldOffset, Quaternion.identity) as GameObject;
		_shield = so.GetComponent<BeamShield>();
		_shield.SetShield(shieldSize);
		_shield.transform.parent = transform;
		// The shield goes on its own layer so the split beam can be masked to pass it while the
		// prism is splitting.
		_shield.gameObject.layer = LayerMask.NameToLayer ("FuckingPrismCollider");
		// The shield stays off until a prism split starts.
		_shield.ActivateShield(false);

		_modeModels = new List<GameObject>[3];
		_modeModels [0] = transparentModeModel;
		_modeModels [1] = mirrorModeModel;
		_modeModels [2] = prismModeModel;
		
		SwitchCrystalGraphics();
		
		// A touch on the activated crystal cycles the mode; static crystals also play the quake.
		_controlProxy.TouchEndedOnActivated_Event += SwitchMode;
		if (_controlProxy.controlCaps == ControlType.STATIC) {
			_controlProxy.TouchEndedOnActivated_Event += Quake;
		}
	}

	public override void OnActivateFirst() {
		_controlProxy.activateByParent();
		if(controlTutor) {
			if(_controlProxy.controlCaps == ControlType.MOVING) {
				controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
			}
			controlTutor.Play();
		}
		SingleScript<AchManager>.instance.UpdateAchievement("Ach" + objectType);
	}
	
	private void SwitchMode() {
		// Outputs are torn down before _mode changes, because ReleaseBeamAs dispatches on the
		// current mode.
		foreach(var b in _beamsPool) {
			ReleaseBeamAs(b);
		}
		// Wraps to 0; e.g. with three available modes, index 2 goes back to 0.
		_mode++;
		if(_mode >= availableModes.Length) {
			_mode = 0;
		}
		SwitchCrystalGraphics();
		// Iterates a copy of the pool, so changes to it during Act do not disturb the loop; each
		// beam is recast and then started under the new mode.
		foreach(var b in _beamsPool.ToArray()) {
			b.Act();
			StartBeamAs(b);
		}
		SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
		SoundManager.PlaySound(this, "CrystalSwitch");
	}
	
	private void SwitchCrystalGraphics() {
		for(int i = 0; i < _modeModels.Length; i++) {
			foreach(var m in _modeModels[i]) {
				// A list is shown only when its index equals the current mode's enum value; e.g.
				// availableModes {MIRROR, PRISM} with _mode 1 shows only prismModeModel.
				m.SetActive(i == (int)availableModes[_mode]);
			}
		}

		// In prism mode the output surfaces are on and the activation collider is off, and the
		// reverse in other modes; when surface1 is unset, none of the three are touched.
		if (surface1 != null) {
			var isPrism = availableModes [_mode] == CrystalMode.PRISM;
			surface1.gameObject.SetActive (isPrism);
			surface2.gameObject.SetActive (isPrism);
			activationCollider.gameObject.SetActive (!isPrism);
		}
	}

	public override void StartBeam(BeamObject beam) {
		// A beam counts as new unless some pooled beam is among its sourceBeam ancestors, so beams
		// derived from pooled ones are not pooled again; every beam is still started.
		var isNew = true;
		foreach(var b in _beamsPool) {
			for(BeamObject source = beam.sourceBeam; source != null; source = source.sourceBeam) {
				if(source == b) {
					isNew = false;
					break;
				}
			}
		}
		if(isNew) {
			_beamsPool.Add(beam);
		}

		StartBeamAs(beam);
	}

	private void StartBeamAs(BeamObject beam) {
		switch(availableModes[_mode]) {
		case CrystalMode.MIRROR:
			StartBeamAsMirror(beam);
			break;
		case CrystalMode.PRISM:
			StartBeamAsPrism(beam);
			break;
		default:
			StartBeamAsRefractor(beam);
			break;
		}
	}
	
	public override void ProcessBeam(BeamObject beam) {
		switch(availableModes[_mode]) {
		case CrystalMode.MIRROR:
			ProcessBeamAsMirror(beam);
			break;
		case CrystalMode.PRISM:
			ProcessBeamAsPrism(beam);
			break;
		default:
			ProcessBeamAsRefractor(beam);
			break;
		}
	}
	
	public override void ReleaseBeam(BeamObject beam) {
		_beamsPool.Remove(beam);
		ReleaseBeamAs(beam);
	}

	private void ReleaseBeamAs(BeamObject beam) {
		switch(availableModes[_mode]) {
		case CrystalMode.MIRROR:
			ReleaseBeamAsMirror(beam);
			break;
		case CrystalMode.PRISM:
			ReleaseBeamAsPrism(beam);
			break;
		default:
			ReleaseBeamAsRefractor(beam);
			break;
		}
	}
	
	protected override void OnStartActivation() {
		Play();
		PlaySound();
	}

	protected override void OnBreakActivation() {
		ReversePlay();
		StopSound();
	}

	/*
	 * Управление Зеркалом
	 */
	
	public bool IsTrueMirrorSurface(Collider surface) {
		// Compares collider names only, against activationCollider's name.
		return surface.name == activationCollider.name;
	}
	
	private void StartBeamAsMirror(BeamObject beam) {
		if(IsTrueMirrorSurface(beam.currentHitInfo.collider)) {
			// Starting a reflection needs the crystal not yet ACTIVATED and
			// isBeamAmountSatisfactory.
			if(_objectState != LevelObjectState.ACTIVATED && isBeamAmountSatisfactory) {
				AddMirrorReflection(beam);
			}
		}
    }
	
	private void ProcessBeamAsMirror(BeamObject beam) {
		// Keeps an existing reflection in step, adds one once the beam amount suffices, and drops
		// it when the beam hits another collider.
		if(IsTrueMirrorSurface(beam.currentHitInfo.collider)) {
			if(beam.reflection != null) {
				UpdateMirrorReflection(beam);
			} else if(isBeamAmountSatisfactory) {
				AddMirrorReflection(beam);
			}
		} else {
			RemoveMirrorReflection(beam);
		}
    }
	
	private void ReleaseBeamAsMirror(BeamObject beam) {
		RemoveMirrorReflection(beam);
    }
	
	private void AddMirrorReflection(BeamObject beam) {
		// The copy belongs to this crystal and is linked through SetRelations, so
		// UpdateMirrorReflection can reach it as beam.reflection.
		BeamObject rf = beam.CreateCopy(this);
		beam.SetRelations(rf);
		UpdateMirrorReflection(beam);
	}
	
	private void UpdateMirrorReflection(BeamObject beam) {
		// E.g. direction (1,0,0) on normal (-1,0,0) reflects to (-1,0,0), starting at the hit
		// point.
		Vector3 outDirection = Vector3.Reflect(beam.direction, beam.currentHitInfo.normal);
		beam.reflection.SetOrigin(beam.currentHitInfo.point);
		beam.reflection.SetDirection(outDirection);
		beam.reflection.Act();
	}
	
	private void RemoveMirrorReflection(BeamObject beam) {
		beam.DestroyReflection();
	}
	
	/*
	 * 	Управление Призмой
	 */
	
	private void StartBeamAsPrism(BeamObject beam) {
		// Only one received beam is held: the first to hit a collider whose name contains "prism"
		// while none is held; its mask is switched so it can get past the shield.
		if ((beam.currentHitInfo.collider.gameObject.name.Contains ("prism")) && (_recievedBeam == null)) {
			_recievedBeam = beam;
			_recievedBeam.SwitchMaskToFuckingShield();
		}
		// Splits only if the crystal is not ACTIVATED, no split exists yet, and _isGrownUp is set.
		if(_objectState != LevelObjectState.ACTIVATED && _recievedBeam != null && !isProcessingNow && _isGrownUp) {
			AddPrismReflection();
		}
	}
	
	private void ProcessBeamAsPrism(BeamObject beam) {
		if ((beam.currentHitInfo.collider.gameObject.name.Contains ("prism")) && (_recievedBeam == null)) {
			_recievedBeam = beam;
			_recievedBeam.SwitchMaskToFuckingShield();
		}
		if(_recievedBeam != null) {
			if(isProcessingNow) {
				// The outputs follow only the received beam; other beams processed here leave them
				// alone.
				if(_recievedBeam == beam) {
					UpdatePrismReflections();
				}
			} else if(_isGrownUp) {
				AddPrismReflection();
			}
		}
	}
	
	private void ReleaseBeamAsPrism(BeamObject beam) {
		if(beam == _recievedBeam) {
			RemovePrismReflection();
		}
	}
	
	private void AddPrismReflection() {
		_shield.ActivateShield(true);

		string colliderName = _recievedBeam.currentHitInfo.collider.gameObject.name;
		
		// A hit on one side emits from the other surface; any other name keeps the previous
		// _outputSurface.
		if(colliderName == "crystal1_collider_prism1") {
			_outputSurface = surface2;
		} else if(colliderName == "crystal1_collider_prism2"){
			_outputSurface = surface1;
		}
		
		_outputBeam1 = _recievedBeam.CreateCopy(this);
		_outputBeam2 = _recievedBeam.CreateCopy(this);
		UpdatePrismReflections();
	}
	
	private void UpdatePrismReflections() {
		// Both outputs start at height 30 and run along their transform's right axis flattened to
		// the horizontal: one from the output surface, one from prismHeadPoint.
		_outputBeam1.SetOrigin(new Vector3(_outputSurface.position.x, 30.0f, _outputSurface.position.z));
		Vector3 o1 = _outputSurface.transform.right;
		o1.y = 0.0f;
		_outputBeam1.SetDirection(o1);
		
		_outputBeam2.SetOrigin(new Vector3(prismHeadPoint.position.x, 30.0f, prismHeadPoint.position.z));
		Vector3 o2 = prismHeadPoint.transform.right;
		o2.y = 0.0f;
		_outputBeam2.SetDirection(o2);
		
		_outputBeam1.Act();
		_outputBeam2.Act();
	}
	
	private void RemovePrismReflection() {
		// Clearing the received beam lets the next prism hit be taken; runs only when the received
		// beam itself is released.
		_shield.ActivateShield(false);
		_recievedBeam.SwitchMaskToOrdinary();
		_recievedBeam = null;

		if(_outputBeam1 != null) {
			_outputBeam1.DestroySelf();
			_outputBeam1 = null;
		}
		if(_outputBeam2 != null) {
			_outputBeam2.DestroySelf();
			_outputBeam2 = null;
		}
	}

	/*
	 * 	Управление Обычным преломлением
	 */

	private bool IsTrueRefractorSurface(Collider surface, Vector3 normal) {
		return surface.name == activationCollider.name;
	}
	
	private void StartBeamAsRefractor(BeamObject beam) {
		if(IsTrueRefractorSurface(beam.currentHitInfo.collider, beam.currentHitInfo.normal)) {
			AddRefractorReflection(beam);
		} else if(IsTrueRefractorSurface(beam.currentHitInfo.collider, beam.currentHitInfo.normal * -1.0f)) {
			AddRefractorReflection(beam);
		}
    }
	
	private void ProcessBeamAsRefractor(BeamObject beam) {
		// Only updates; a beam that moves off the activation collider keeps its copy until it is
		// released.
		if(beam.currentHitInfo.collider.name == activationCollider.name) {
			UpdateRefractorReflection(beam);
		}
    }
	
	private void ReleaseBeamAsRefractor(BeamObject beam) {
		RemoveRefractorReflection(beam);
    }
	
	private void AddRefractorReflection(BeamObject beam) {
		BeamObject rf = beam.CreateCopy(this);
		beam.SetRelations(rf);
		UpdateRefractorReflection(beam);
	}
	
	private void UpdateRefractorReflection(BeamObject beam) {
		if(beam.reflection != null) {
			// A 0-degree rotation keeps the beam's direction, so the copy carries on straight.
			Vector3 outDirection = Quaternion.AngleAxis(0.0f, Vector3.up) * beam.direction;
			beam.reflection.SetOrigin(GetRefractorOutlet(beam));
			beam.reflection.SetDirection(outDirection);
			beam.reflection.Act();
		}
	}
	
	private void RemoveRefractorReflection(BeamObject beam) {
		beam.DestroyReflection();
	}
	
	/// <summary>
	/// Path length through a layer one unit thick is 1/cos of the angle between the beam and the
	/// inward normal: head-on gives 1, 60 degrees gives 2, and it grows without bound near 90
	/// degrees. The outlet is that length along direction from the hit point.
	/// </summary>
	private Vector3 GetRefractorOutlet(BeamObject beam) {
		Vector3 point = beam.currentHitInfo.point;
		Vector3 direction = beam.direction;
		Vector3 normal = beam.currentHitInfo.normal;
		float angleInDeg = Vector3.Angle(direction, normal * -1.0f);
		float elongation = 1 / Mathf.Cos(angleInDeg * Mathf.PI / 180.0f);
		Vector3 outletPoint = point + direction * elongation;
		return outletPoint;
	}
	
	/*
	 * Управление анимациями
	 */
	
	public void Quake() {
		// Renders leave the batcher while the quake clip plays from time 0; OnStaticAnimEnded
		// pushes them back.
		if(useBatching) {
			_renderProxy.RemoveFromBatcher();
		}
		animStatic.playClip("StaticQuake", AnimPlayMode.FORWARD, 0.0f);
	}
	
	public void OnStaticAnimEnded() {
		if(useBatching) {
			_renderProxy.PushToBatcher();
		}
	}

	void Play() {
		if(_objectState == LevelObjectState.ACTIVATED) {
			animModel.playClip("activation");
			// The collider animation is optional and mirrors the model's clip.
			if(animModelCollider) {
				animModelCollider.playClip("activation");
			}
		}
	}
	void ReversePlay() {
		if(_objectState == LevelObjectState.ACTIVATED) {
			animModel.playClip("activation", AnimPlayMode.REVERSE);
			if(animModelCollider) {
				animModelCollider.playClip("activation", AnimPlayMode.REVERSE);
			}
		}
	}
	
	void PlaySound() {
		if(_objectState == LevelObjectState.ACTIVATED) {
			SoundManager.PlaySound(this, "ObjLightUp");
			SoundManager.PlaySound(this, "CrystalOpen");
		}
	}

	void StopSound() {
		if(_objectState == LevelObjectState.ACTIVATED) {
			SoundManager.StopSound(this, "ObjLightUp");
			SoundManager.StopSound(this, "CrystalOpen");
		}
	}
}
