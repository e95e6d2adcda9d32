/*
 * Stores charge from incoming beams and, on a touch at full charge, fires a beam of its own.
 * Update runs a three-state machine. CHARGING adds charge while beams arrive, and IDLE lets a
 * partial charge drain when none arrive. SHINING keeps the output beam aimed while charge lasts,
 * drains slowly once input stops, and then drops the beam. StartBeam and ProcessBeam record the
 * colour, intensity and type of incoming beams, which AddReflection copies into the output. Each
 * clip's playback speed is scaled so its animation spans the phase time, and the renderer leaves
 * the batcher while clips play.
 */
using UnityEngine;

/// <summary>
/// Hoarder - object which accumulates charge from recieved beams
/// and shoots a stored beam on touch
/// </summary>
public class HoarderObject : BeamReciever
{
	/// <summary>
	/// A full charge of 3 builds in 1 s. The other two values set the speeds of the reverse clips,
	/// matching the drain rates in Update: 1 and 0.3 per second make 3 units last 3 s and 10 s.
	/// </summary>
	private const float CHARGING_TIME = 1f;
	private const float DISCHARGING_TIME = 3f;
	private const float PROCESSING_TIME = 10f;

	public Transform outputPimple;
	public AnimationProxy animModel;
	public AnimationProxy animStatic;
	public TextureMover uvMover;
	public GameObject[] indicators;
	public ParticleSystem controlTutor;
	public ParticleSystem particleSystem;

    /// <summary>
    /// Ranges from 0 to MAX_CHARGE_LEVEL; no clamp is applied, so one frame's step can carry it
    /// slightly past either end.
    /// </summary>
    private float _currentChargeLevel;
	private float _chargeAnimLength;

    private HoarderState _currentState;
    private BeamColor _lastRecievedColour;
    private BeamIntensity _lastRecievedFatness;
    private BeamType _lastRecievedType;
    private BeamObject _outputBeam;
    private bool _isChargingPlaying;
    private bool _isDischargingPlaying;
    private bool _isProcessingPlaying;
    /// <summary>
    /// Set on level completion; after that Update does nothing.
    /// </summary>
    private bool _isFinished;

    private const float MAX_CHARGE_LEVEL = 3f;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.HOARDER; }
    }

    protected override void PostConstructObject()
    {
        _controlProxy.TouchEndedOnActivated_Event += Shoot;
        if (_controlProxy.controlCaps == ControlType.STATIC)
            _controlProxy.TouchEndedOnActivated_Event += Quake;

        // The base deactivation handler is swapped for one that returns the renderer to the
        // batcher only when no model clip is playing.
        _controlProxy.DeactivateControl_Event -= DeactivateControlHandler;
        _controlProxy.DeactivateControl_Event += (t) =>
            {
                if (useBatching && !animModel.isPlaying)
                {
                    _renderProxy.PushToBatcher();
                }
            };
        
        // Each level new-beam event re-casts the output beam, if one exists.
        SingleScript<LevelDummyHolder>.instance.NewBeam_Event += Recast;

        // Used for clip speed = length / phase time: a 2 s clip with CHARGING_TIME 1 plays at
        // speed 2.
        _chargeAnimLength = animModel.GetComponent<Animation>()["charge"].length;
    }

    public override void OnActivateFirst()
    {
        _controlProxy.activateByParent();
        if (controlTutor)
        {
            if (_controlProxy.controlCaps == ControlType.MOVING)
            {
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            }

            controlTutor.Play();
        }
    }

    private void Update()
    {
        if (_isFinished)
            return;

        if (_objectState != LevelObjectState.INACTIVE)
        {
            if (_currentState == HoarderState.CHARGING)
            {
                // Charge rises 3 per second, e.g. 0.5 after 1/6 s, and the flag starts the clip
                // only once per charging run. Reaching the cap or losing all beams moves to IDLE.
                if (_currentChargeLevel < MAX_CHARGE_LEVEL && _recievedBeams.Count > 0)
                {
					_currentChargeLevel += MAX_CHARGE_LEVEL / CHARGING_TIME * Time.deltaTime;
                    if (!_isChargingPlaying)
                    {
                        _isChargingPlaying = true;
                        _isDischargingPlaying = false;
                        if (useBatching)
                        {
                            _renderProxy.RemoveFromBatcher();
                        }
                        animModel.playClip("charge", _chargeAnimLength / CHARGING_TIME, AnimPlayMode.FORWARD);
                    }
                   	 
                }
                else
                {
                    _currentState = HoarderState.IDLE;
                }
            }
            else if (_currentState == HoarderState.IDLE)
            {
                if (_recievedBeams.Count == 0)
                {
                    // A full charge does not drain while idle; only a partial one falls, at 1 per
                    // second, with the clip played backward over DISCHARGING_TIME.
                    if (_currentChargeLevel < MAX_CHARGE_LEVEL && _currentChargeLevel > 0f)
                    {
                       _currentChargeLevel -= 1f * Time.deltaTime;
                        if (!_isDischargingPlaying)
                        {
                            _isChargingPlaying = false;
                            _isDischargingPlaying = true;
                            if (useBatching)
                            {
                                _renderProxy.RemoveFromBatcher();
                            }
                            animModel.playClip("charge", _chargeAnimLength / DISCHARGING_TIME, AnimPlayMode.REVERSE);
                        }
                    }
                }
                else
                {
                    // Any arriving beam switches an idle hoarder back to charging.
                    _currentState = HoarderState.CHARGING;
                }
            }
            else if (_currentState == HoarderState.SHINING)
            {
                // While beams keep arriving during a shot, the output stays aimed and the charge
                // is topped back up.
                if (_recievedBeams.Count > 0)
                {
                    UpdateReflection();

                    if (_currentChargeLevel < MAX_CHARGE_LEVEL)
                    {
                        _currentChargeLevel += MAX_CHARGE_LEVEL / CHARGING_TIME * Time.deltaTime;

                        if (!_isChargingPlaying)
                        {
                            _isChargingPlaying = true;
                            _isProcessingPlaying = false;
                            if (useBatching)
                            {
                                _renderProxy.RemoveFromBatcher();
                            }
                            animModel.playClip("charge", _chargeAnimLength / CHARGING_TIME, AnimPlayMode.FORWARD);
                        }
                    }
                }
                else
                {
                    if (_currentChargeLevel > 0f)
                    {
                        // With no input the charge drains at 0.3 per second while the output stays
                        // on; the full-charge particles stop and the clip runs backward over
                        // PROCESSING_TIME.
                        _currentChargeLevel -= 0.3f*Time.deltaTime;
                        UpdateReflection();

                        if (!_isProcessingPlaying)
                        {
                            _isChargingPlaying = false;
                            _isProcessingPlaying = true;
                            particleSystem.Stop();
                            if (useBatching)
                            {
                                _renderProxy.RemoveFromBatcher();
                            }
                            animModel.playClip("charge", _chargeAnimLength / PROCESSING_TIME, AnimPlayMode.REVERSE);
                        }
                    }
                    else
                    {
                        // An empty charge ends the shot: the output beam is destroyed and the
                        // state returns to IDLE.
                        RemoveReflection();
                        _currentState = HoarderState.IDLE;
                        _isProcessingPlaying = false;
                    }
                }
            }
        }
    }

    protected override void OnStartActivation()
    {
        AnimPlay();
        PlaySound();
    }

    protected override void OnBreakActivation()
    {
        AnimReversePlay();
        StopSound();
    }

    /// <summary>
    /// Freezes the hoarder at level completion: Update stops, the model clip halts and the renderer
    /// rejoins the batcher.
    /// </summary>
    public override void OnLevelCompleteCallback()
    {
        _isFinished = true;
        animModel.stopPlaying();
        if (useBatching)
        {
            _renderProxy.PushToBatcher();
        }
    }

    public override void StartBeam(BeamObject beam)
    {
        if (_objectState != LevelObjectState.INACTIVE)
        {
            // When exactly one beam is held, the indicator shows its colour and its parameters are
            // stored.
            if (_recievedBeams.Count == 1)
            {
                SwitchIndicator(beam.Colour);
                SetBeamParams(beam);
            }

            // Outside SHINING the latest beam's parameters replace the stored ones, and a hoarder
            // below full charge starts charging.
            if (_currentState != HoarderState.SHINING)
            {
                SetBeamParams(beam);
                if (_currentChargeLevel < MAX_CHARGE_LEVEL)
                {
                    _currentState = HoarderState.CHARGING;
                }
            }
        }
    }

    public override void ProcessBeam(BeamObject beam)
    {
            // Unlike StartBeam, this runs without an inactive-state check.
            if (_recievedBeams.Count == 1)
            {
                SwitchIndicator(beam.Colour);
                SetBeamParams(beam);
            }

            if (_currentState != HoarderState.SHINING)
            {
                if (_currentChargeLevel < MAX_CHARGE_LEVEL)
                {
                    _currentState = HoarderState.CHARGING;
                }
            }
    }

    public override void ReleaseBeam(BeamObject beam)
    {
        if (_currentState != HoarderState.SHINING)
        {
            // Only the last beam leaving returns a hoarder that is not shining to IDLE; a shot
            // keeps running on its stored charge.
            if (_recievedBeams.Count == 0)
            {
                _currentState = HoarderState.IDLE;
            }
        }
    }

    private void Recast()
    {
        if (_outputBeam)
        {
            _outputBeam.Act();
        }
    }

    public void OnStopAnimation()
    {
        if (useBatching)
        {
            // The renderer rejoins the batcher unless a control is active. A full charge when a
            // clip ends starts the ready particles and sound.
            if (_controlProxy == null ||
                (_controlProxy != null && !_controlProxy.isControlActive))
            {
                _renderProxy.PushToBatcher();
            }
        }
        if (_currentChargeLevel >= MAX_CHARGE_LEVEL)
        {
            particleSystem.Play();
            SoundManager.PlaySound(this, "FullCharge", false);
        }
    }

    public void Quake()
    {
        // The quake clip plays only outside SHINING and while the charge is not past the cap.
        if (_currentState != HoarderState.SHINING && _currentChargeLevel <= MAX_CHARGE_LEVEL)
        {
            if (useBatching)
            {
                _renderProxy.RemoveFromBatcher();
            }
            animStatic.playClip("StaticQuake", AnimPlayMode.FORWARD, 0f);
        }
    }

    public void OnStaticAnimEnded()
    {
        if (useBatching)
        {
            _renderProxy.PushToBatcher();
        }
    }

    public void Shoot()
    {
        // Shooting needs a full charge and no shot already running. It stops the ready particles,
        // enters SHINING and creates the output beam; the achievement key is "AchHOARDER".
        if (_currentChargeLevel >= MAX_CHARGE_LEVEL && _currentState != HoarderState.SHINING)
        {
            particleSystem.Stop();
            _currentState = HoarderState.SHINING;
            uvMover.Move();
            SoundManager.PlaySound(this, "ChargeStart", false);
            AddReflection();

            SingleScript<AchManager>.instance.UpdateAchievement("Ach" + objectType, null);
        }
    }

    private void AddReflection()
    {
        // Normal beams are rebuilt from the stored intensity and colour; other types are created
        // from the type alone.
        if (_lastRecievedType == BeamType.NORMAL)
        {
            _outputBeam = BeamObject.CreateBeam(_lastRecievedFatness, _lastRecievedColour, this);
        }
        else
        {
            _outputBeam = BeamObject.CreateBeam(_lastRecievedType, this);
        }

        UpdateReflection();
    }

    private void UpdateReflection()
    {
        // The origin takes the outlet's x and z at a fixed height of 30. The direction runs from
        // the object's centre to the outlet, flattened to horizontal: centre (0, 0, 0) and outlet
        // (2, 5, 0) give origin (2, 30, 0) and direction (2, 0, 0).
        _outputBeam.SetOrigin(new Vector3(outputPimple.position.x, 30f, outputPimple.position.z));
        var dir = outputPimple.position - transform.position;
        dir.y = 0f;
        _outputBeam.SetDirection(dir);
        _outputBeam.Act();
    }

    private void RemoveReflection()
    {
        if (_outputBeam != null)
        {
            _outputBeam.DestroySelf();
            // Cleared after destroying so Recast, SetBeamParams and later removals skip it.
            _outputBeam = null;
        }
    }

    private void SwitchIndicator(BeamColor color)
    {
        foreach (var indicator in indicators)
        {
            indicator.SetActive(false);
        }
        // All indicators go off first; the colour's enum value then indexes the one to show, so
        // indicators needs an entry per colour.
        indicators[(int)color].SetActive(true);
    }

    private void SetBeamParams(BeamObject beam)
    {
        _lastRecievedColour = beam.Colour;
        _lastRecievedFatness = beam.Intensity;
        _lastRecievedType = beam.RayType;

        // A live output beam takes the new colour and intensity at once; its type is not changed
        // here.
        if (_outputBeam)
        {
            _outputBeam.SetColor(beam.Colour);
            _outputBeam.SetIntensity(beam.Intensity);
        }
    }

    /// <summary>
    /// IDLE holds or drains charge, CHARGING builds it, and SHINING emits the stored beam.
    /// </summary>
    enum HoarderState
    {
        IDLE,
        CHARGING,
        SHINING
    }

    private void AnimPlay()
    {
        // The renderer leaves the batcher only when the activation clip actually starts, which
        // happens only while inactive.
        if (_objectState == LevelObjectState.INACTIVE)
        {
            if (useBatching)
            {
                _renderProxy.RemoveFromBatcher();
            }
            animModel.playClip("activation");
        }
    }

    private void AnimReversePlay()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            if (useBatching)
            {
                _renderProxy.RemoveFromBatcher();
            }
            animModel.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    private void PlaySound()
    {
        // Activation sounds start or stop only while the object is inactive.
        if (_objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            SoundManager.PlaySound(this, "HoardOpen", false);
        }
    }

    private void StopSound()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, "HoardOpen");
        }
    }
}
