/*
 * Drives button targets from a beam-lit button in one of three action types. FIXABLE buttons, on
 * first activation, run a texture animation down a line to each target and switch the target on
 * when it ends. UNFIXABLE buttons switch targets on at each activation and off when no beam
 * remains; TRANSPARENT ones switch them on while off and also pass each incoming beam on as a copy
 * leaving from the far side. PostConstructObject builds the _lines and _targets arrays the other
 * methods index.
 */
using System.Collections;
using UnityEngine;

public class ButtonObject : BeamReciever
{
    private const float ACTIVATION_TIME = 1.2f;
    private const float PLASHKA_LENGTH = 200f;
    private const float _surfaceThickness = 1f;

    public override float shieldSize
    {
        get { return 50f; }
    }



    public GameObject[] targets;
    public ActionType actionType;
    public bool isDark;
    public AnimationProxy animModel;
    public GameObject[] lamps;
    public GameObject line;
    private GameObject[] _lines;
    private ButtonTarget[] _targets;
    private bool _targetsActivated;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.BUTTON; }
    }

    protected override void PreConstructObject()
    {
        if (lamps.Length > 0)
        {
            lamps[(int)dependColor].SetActive(true);
        }
    }

    protected override void PostConstructObject()
    {
        // _lines and _targets share indexes with targets; each target needs a ButtonTarget
        // component.
        _lines = new GameObject[targets.Length];
        _targets = new ButtonTarget[targets.Length];
        for (int i = 0; i < _targets.Length; i++)
        {
            _targets[i] = targets[i].GetComponent<ButtonTarget>();
        }

        for (int i = 0; i < _lines.Length; i++)
        {
            _targets[i].SetType(actionType);

            // FIXABLE lines run to the target itself, others to its lineEndPoint when set.
            if (actionType == ActionType.FIXABLE)
            {
                Vector3 dir = _targets[i].transform.position - transform.position;
                _lines[i] = Instantiate(line, transform.position, Quaternion.LookRotation(dir)) as GameObject;
                // z scale is distance over PLASHKA_LENGTH, e.g. 400 units gives 2; x is mirrored
                // at random.
                _lines[i].transform.localScale = new Vector3((Random.Range(0, 2) == 0 ? -1 : 1), 1f, dir.magnitude / PLASHKA_LENGTH);

            }
            else if (_targets[i].lineEndPoint)
            {
                Vector3 dir = _targets[i].lineEndPoint.position - transform.position;
                _lines[i] = Instantiate(line, transform.position, Quaternion.LookRotation(dir)) as GameObject;
                _lines[i].transform.localScale = new Vector3((Random.Range(0, 2) == 0 ? -1 : 1), 1f, dir.magnitude / PLASHKA_LENGTH);
            }
            else
            {
                // An empty object keeps _lines[i] non-null for later SetActive calls.
                _lines[i] = new GameObject("GagLine");
            }
        }
        _targetsActivated = false;
    }

    protected override void OnStartActivation()
    {
        if (_objectState == LevelObjectState.INACTIVE || actionType == ActionType.UNFIXABLE)
        {
            // Speed is clip length over ACTIVATION_TIME, so the clip lasts 1.2 seconds, e.g. a
            // 2.4-second clip plays at speed 2.
            animModel.playClip("activation", animModel.gameObject.GetComponent<Animation>()["activation"].length / ACTIVATION_TIME, AnimPlayMode.FORWARD);
            SoundManager.PlaySound(this, "ObjLightUp");
        }
    }

    protected override void OnBreakActivation()
    {
        if (actionType == ActionType.UNFIXABLE || actionType == ActionType.TRANSPARENT)
        {
            // Targets switch off only once no beam remains and the button has passed the inactive
            // state.
            if (_recievedBeams.Count == 0 && _objectState > LevelObjectState.INACTIVE)
            {
                SoundManager.StopSound(this, isDark ? "DarkButtonRay" : "ButtonRay", true);
                DeactivateTargets();
            }
        }
        // FIXABLE and TRANSPARENT buttons rewind only while inactive; UNFIXABLE ones on every
        // break.
        if (_objectState == LevelObjectState.INACTIVE || actionType == ActionType.UNFIXABLE)
        {
			Debug.Log ("reverse break actiovation");
            animModel.playClip("activation", animModel.gameObject.GetComponent<Animation>()["activation"].length / ACTIVATION_TIME, AnimPlayMode.REVERSE);
            SoundManager.StopSound(this, "ObjLightUp", true);
        }
    }

    public override void OnActivateFirst()
    {
		if (actionType == ActionType.FIXABLE) {
			SingleScript<AchManager>.instance.UpdateAchievement ("Ach" + objectType, null);
			for (int i = 0; i < targets.Length; i++) {
				// One Act per target, all running at once.
				StartCoroutine (Act (i));
			}
		}
    }

    public override void OnActivate()
    {
        // UNFIXABLE reactivates every time, TRANSPARENT only while its targets are off.
        if (actionType == ActionType.UNFIXABLE || (actionType == ActionType.TRANSPARENT && !_targetsActivated)) ActivateTargets();
    }

    private void ActivateTargets()
    {
        if (actionType == ActionType.UNFIXABLE || actionType == ActionType.TRANSPARENT)
        {
            SoundManager.PlaySound(this, isDark ? "DarkButtonRay" : "ButtonRay", true);
        }
        for (int i = 0; i < targets.Length; i++)
        {
            _lines[i].SetActive(true);
            _targets[i].GlowUp();
            _targets[i].Activate(true, this);
        }
        _targetsActivated = true;
    }

    private void DeactivateTargets()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            _lines[i].SetActive(false);
            _targets[i].Activate(false, this);
        }
        _targetsActivated = false;
    }

    public override void StartBeam(BeamObject beam)
    {
        if (_objectState != LevelObjectState.INACTIVE)
        {
            // A beam on an already active transparent button relights targets a break switched
            // off.
            if (actionType == ActionType.TRANSPARENT && !_targetsActivated) ActivateTargets();
            if (actionType == ActionType.TRANSPARENT) AddReflection(beam);
        }
    }

    public override void ProcessBeam(BeamObject beam)
    {
        if (beam.reflection != null) UpdateReflection(beam);
        else
        {
            if (actionType == ActionType.TRANSPARENT) AddReflection(beam);
        }

    }

    public override void ReleaseBeam(BeamObject beam)
    {
        RemoveReflection(beam);
    }

    private void AddReflection(BeamObject beam)
    {
        beam.SetRelations(beam.CreateCopy(this));
        UpdateReflection(beam);
    }

    private void UpdateReflection(BeamObject beam)
    {
        if (beam.reflection != null)
        {
            // A zero-degree rotation, so the copy keeps the incoming direction.
            var dir = Quaternion.AngleAxis(0, Vector3.up) * beam.direction;
            beam.reflection.SetOrigin(GetOutlet(beam));
            beam.reflection.SetDirection(dir);
            beam.reflection.Act();
        }
    }

    private void RemoveReflection(BeamObject beam)
    {
        beam.DestroyReflection();
    }

    private Vector3 GetOutlet(BeamObject beam)
    {
        Vector3 hitPoint = beam.currentHitInfo.point;
        Vector3 direction = beam.direction;
        Vector3 normal = beam.currentHitInfo.normal;
        float hitAngle = Vector3.Angle(direction, -normal);
        // The exit lies one unit of thickness past the hit along the beam: at angle θ to the
        // normal the path is 1/cos θ, e.g. 1 head-on, 2 at 60 degrees, growing without bound near
        // 90.
        float distFactor = 1f / Mathf.Cos((hitAngle * Mathf.PI) / 180);
        Vector3 secondHitPoint = hitPoint + direction * distFactor;
        return secondHitPoint;
    }

	private IEnumerator Act(int i){
		SoundManager.PlaySound(this, "BallFly");
		_targets [i].GlowUp ();
		_lines [i].SetActive (true);
		TextureMover mover = _lines [i].GetComponent<TextureMover> ();
		mover.Move ();
		// Waits frame by frame for the line animation before switching the target on.
		while (mover.isActive) {
			yield return null;
		}
		// Passes no button as source, unlike ActivateTargets.
		_targets [i].Activate (true, null);
		_lines [i].SetActive (false);
	}
}
