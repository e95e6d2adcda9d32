/*
 * Makes a level object that a beam passes through and leaves changed according to the configured
 * GlassType. Coloured glass recolours the beam, a lens makes it fat, and ice and dark lenses turn
 * it into ice or dark beams while a shield is up. A hit counts only on a front-facing collider
 * named "surface" whose computed exit point lies within the object's width. A valid hit first
 * grows a glow, and only once the glow is full does AddReflection create the child beam, which
 * leaves the far side along the incoming direction. ProcessBeam re-checks each call and drops the
 * child and the glow when the hit no longer qualifies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Coloured glass - object which contains logic of coloured glass from first level
/// </summary>
public class GlassObject : BeamReciever
{
    public enum GlassType
    {
        COLORED_GLASS,
        LENS,
        ICE_LENS,
        DARK_LENS,
    }

    private const float GLOW_SCALE_TIME = 0.25f;
    public GlassType type;
    public AnimationProxy animModel;
    public AnimationProxy animStatic;
    public Transform glow;
    public GameObject tempCollider;
    /// <summary>
    /// Created only for ice and dark lenses in PostConstructObject; only those two types touch it.
    /// </summary>
    private BeamShield _shield;

    /// <summary>
    /// Used both as the colour of beams leaving coloured glass and as the index of the crystal
    /// model to show.
    /// </summary>
    public BeamColor Colour;
    public GameObject[] crystalls;
    public ParticleSystem controlTutor;

    private Transform _rotationPart;
    public Transform surface1;
    public Transform surface2;
    private float _thickness;
    private float _width;
    /// <summary>
    /// True only after a grow of the glow has finished; gates whether a valid hit creates a child
    /// beam.
    /// </summary>
    private bool _isGrownUp;
    private string _soundName;

    public override float shieldSize
    {
        get
        {
            return 80f;
        }
    }

    public override LevelObjectTypes objectType
    {
        get
        {
            switch(type)
            {
                case GlassType.COLORED_GLASS: return LevelObjectTypes.GLASS;
                case GlassType.LENS: return LevelObjectTypes.LENS;
                case GlassType.ICE_LENS: return LevelObjectTypes.ICE_LENS;
                case GlassType.DARK_LENS: return LevelObjectTypes.DARK_LENS;
                default: return LevelObjectTypes.UNKNOWN;
            }
        }
    }

    protected override void PreConstructObject()
    {
        if (type == GlassType.COLORED_GLASS)
            crystalls[(int)Colour].SetActive(true);
    }

    protected override void PostConstructObject()
    {
        if (type == GlassType.DARK_LENS || type == GlassType.ICE_LENS)
        {
            // The shield comes from a Resources prefab at the object's position, sized by
            // shieldSize (80), parented so it follows the object, and left off until a beam passes
            // through.
            var shieldObj = Instantiate(Resources.Load("Prefabs/BeamShield"), transform.position, Quaternion.identity) as GameObject;
            shieldObj.layer = LayerMask.NameToLayer("FuckingPrismCollider");
            _shield = shieldObj.GetComponent<BeamShield>();
            _shield.SetShield(shieldSize);
            _shield.transform.parent = transform;
            _shield.ActivateShield(false);
        }
        
        // Thickness is the distance between the two surface transforms plus the first box's local
        // depth: surfaces 2 apart with depth 0.5 give 2.5. Width is the box's local x size, and
        // the surfaces' parent gives the frame Pierce tests in.
        _thickness = (surface1.position - surface2.position).magnitude + surface1.GetComponent<BoxCollider>().size.z;
        _width = surface1.GetComponent<BoxCollider>().size.x;
        _rotationPart = surface1.parent;

        switch (type)
        {
            case GlassType.COLORED_GLASS:
                _soundName = "GlassOpen";
                break;
            case GlassType.LENS:
                _soundName = "LensOpen";
                break;
            case GlassType.ICE_LENS:
                _soundName = "IceLensOpen";
                break;
            case GlassType.DARK_LENS:
                _soundName = "DarkLensOpen";
                break;
        }

        if (_controlProxy.controlCaps == ControlType.STATIC)
        {
            _controlProxy.TouchEndedOnActivated_Event += Quake;
        }
    }

    public override void OnActivateFirst()
    {
        _controlProxy.activateByParent();
        if (controlTutor)
        {
            // For moving controls the tutorial particles are turned to face the control axis
            // before they play.
            if (_controlProxy.controlCaps == ControlType.MOVING)
            {
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            }

            controlTutor.Play();
        }
        if (tempCollider != null)
        {
            tempCollider.SetActive(false);
        }
        // Coloured glass reports no achievement; the other types send keys such as "AchLENS".
        if (type != GlassType.COLORED_GLASS)
        {
            SingleScript<AchManager>.instance.UpdateAchievement("Ach" + objectType, null);
        }
    }

    public override void StartBeam(BeamObject beam)
    {
        // Start does nothing on inactive objects, on back or side hits, or on hits whose exit
        // falls outside the width.
        if (_objectState != LevelObjectState.INACTIVE && IsTrueSurface(beam))
        {
            Vector3 outLet;
            if (Pierce(beam, out outLet))
            {
                beam.SwitchMaskToFuckingShield();
                // Without a full glow the first hit only starts the grow; the child beam is added
                // later from ProcessBeam once _isGrownUp is true.
                if (_isGrownUp)
                    AddReflection(beam, outLet);
                else
                {
                    SwitchOnGlow();
                }
            }
        }
    }

    public override void ProcessBeam(BeamObject beam)
    {
        Vector3 outLet;
        // Checked on each call, so turning the object until the hit leaves the surface or exits
        // past its edge drops the child beam and shrinks the glow.
        if (IsTrueSurface(beam) && Pierce(beam, out outLet))
        {
            beam.SwitchMaskToFuckingShield();
            if (beam.reflection != null)
            {
                UpdateReflection(beam, outLet);
            }
            else if (isBeamAmountSatisfactory)
            {
                if (_isGrownUp)
                    AddReflection(beam, outLet);
                else
                {
                    // This path can run each frame until the glow is full. The coroutine steps the
                    // scale once before its first yield, so restarting it every frame still grows
                    // the glow.
                    SwitchOnGlow();
                }
            }
        }
        else
        {
            RemoveReflection(beam);
            SwitchOffGlow();
        }
    }

    public override void ReleaseBeam(BeamObject beam)
    {
        RemoveReflection(beam);

        // Releasing a beam shrinks the glow only once the object is activated, and SwitchOffGlow
        // further requires that no other beam keeps a child.
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            SwitchOffGlow();
        }
    }

    #region Functions

    private void AddReflection(BeamObject beam, Vector3 outlet)
    {
        if (type == GlassType.COLORED_GLASS)
            beam.SetRelations(BeamObject.CreateBeam(beam.Intensity, Colour, this));
        else if (type == GlassType.LENS)
        {
            beam.SetRelations(BeamObject.CreateBeam(BeamIntensity.FAT, beam.Colour, this));
            SoundManager.PlaySound(SingleScript<Player>.instance, "FatRay", true);
        }
        else if (type == GlassType.ICE_LENS)
        {
            // Ice and dark lenses raise the shield before creating a beam of their type.
            _shield.ActivateShield(true);
            beam.SetRelations(BeamObject.CreateBeam(BeamType.ICE, this));
		}
		else if (type == GlassType.DARK_LENS)
		{
			_shield.ActivateShield(true);
			beam.SetRelations(BeamObject.CreateBeam(BeamType.DARK, this));
		}

        UpdateReflection(beam, outlet);
    }

    private void UpdateReflection(BeamObject beam, Vector3 outlet)
    {
        beam.reflection.SetOrigin(outlet);
        // The child keeps the incoming direction; only its origin moves to the computed exit
        // point.
        beam.reflection.SetDirection(beam.direction);
        beam.reflection.Act();
    }

    private void RemoveReflection(BeamObject beam)
    {
        // The mask is restored and the shield switched off before the reflection is destroyed. The
        // shield stays up while another beam's reflection still passes through.
        beam.SwitchMaskToOrdinary();
        if ((type == GlassType.DARK_LENS || type == GlassType.ICE_LENS) && !_recievedBeams.Any(b => b != beam && b.reflection != null))
        {
            _shield.ActivateShield(false);
        }
        beam.DestroyReflection();

        // For a lens, the fat-ray loop on the player stops whenever any beam is removed.
        if (type == GlassType.LENS)
        {
            SoundManager.StopSound(SingleScript<Player>.instance, "FatRay");
        }
    }

    private bool Pierce(BeamObject beam, out Vector3 outlet)
    {
     
        var inlet = beam.currentHitInfo.point;
        var dir = beam.direction;
        var normal = beam.currentHitInfo.normal;
        // far = _thickness / cos(angle): with thickness 2.5 and a 60 degree incidence, the exit
        // lies 5 along a unit direction. The outlet is assigned whatever the result.
        var angle = Vector3.Angle(dir, -normal);
        var far = _thickness / Mathf.Cos(angle*Mathf.PI/180);
        outlet = inlet + dir * far;

        // The exit is accepted only within half the width of the rotation part's centre on its
        // local x: width 4 accepts |x| < 2.
        var localPoint = _rotationPart.InverseTransformPoint(outlet);
        return Mathf.Abs(localPoint.x) < _width * 0.5f;
    }

    private bool IsTrueSurface(BeamObject beam)
    {
        // Both vectors are unit length, so a dot product above 0.1 means the hit normal lies
        // within about 84 degrees of the surface's forward, i.e. on its front face.
        return beam.currentHitInfo.collider.gameObject.name == "surface" &&
               Vector3.Dot(beam.currentHitInfo.collider.transform.forward, beam.currentHitInfo.normal) > 0.1f;
    }

    #endregion

    #region glow setup

    private void SwitchOffGlow()
    {
        // Shrinking starts only when no received beam keeps a child; StopAllCoroutines cancels a
        // grow in progress.
        if (_recievedBeams.Count == 0 || _recievedBeams.All(x => x.reflection == null) )
        {
            StopAllCoroutines();
            StartCoroutine(ScaleGlow(false));
        }
    }

    private void SwitchOnGlow()
    {
        StopAllCoroutines();
        StartCoroutine(ScaleGlow(true));
    }

    private System.Collections.IEnumerator ScaleGlow(bool up)
    {
        _isGrownUp = false;
        float curScale = glow.transform.localScale.x;

        if (up)
            SoundManager.PlaySound(this, "PrismBurn", false);
        else
            SoundManager.StopSound(this, "PrismBurn");
        while (true)
        {               
            // 4 units per second, so 0 to full scale takes about a quarter second.
            if(up && curScale < 1f)
                curScale += 4f * Time.deltaTime;
            else if(!up && curScale > 0f)
                curScale -=  4f * Time.deltaTime;

            // Full size snaps the scale to 1, sets _isGrownUp and raises the level's new-beam
            // event; a shrink ends at zero x and y with z kept at 1.
            if(up && curScale >= 1f)
            {
                glow.localScale = Vector3.one;
                _isGrownUp = up;
                SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
                yield break;
            }
            else if(!up && curScale <= 0f)
            {
                glow.localScale = new Vector3(0f, 0f, 1f);
                yield break;
            }
            
            glow.localScale = new Vector3(curScale, curScale, 1f);
            yield return null;
        }
    }

    #endregion
    #region Quake photon stuff

    public void Quake()
    {
        if (useBatching)
        {
            // The renderer leaves the batcher during the quake clip; OnStaticAnimEnded returns it.
            _renderProxy.RemoveFromBatcher();
        }
        animStatic.playClip("StaticQuake", AnimPlayMode.FORWARD, 0f);
    }

    public void OnStaticAnimEnded()
    {
        if (useBatching)
        {
            _renderProxy.PushToBatcher();
        }
    }

    #endregion

    protected override void OnStartActivation()
    {
        Play();
        PlaySound();
    }

    protected override void OnBreakActivation()
    {
        ReversePlay();
        StopSound();
    }

    private void Play()
    {
        // Activation animation and sounds react only while the object is still inactive.
        if (_objectState == LevelObjectState.INACTIVE)
        {
            animModel.playClip("activation");
        }
    }

    private void ReversePlay()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            animModel.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    private void PlaySound()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            // _soundName was picked from the glass type in PostConstructObject.
            SoundManager.PlaySound(this, _soundName, false);
        }
    }

    private void StopSound()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, _soundName);
        }
    }

}
