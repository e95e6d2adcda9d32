/*
 * Makes a level object react to beams in two ways, chosen by which of its colliders the beam's
 * current hit struck. A hit on the mirror collider's front face spawns a reflected copy of the
 * beam. A hit elsewhere passes a copy straight through, shifted by a fixed surface thickness, and
 * grows a glow sprite. StartBeam, ProcessBeam and ReleaseBeam are the per-beam entry points; each
 * beam's child copy hangs off beam.reflection and is re-aimed from currentHitInfo on every process
 * call. Activation animation and sounds play only while the object is still inactive, and a touch
 * on a static control triggers a quake clip.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Fragment mirror - object which contains logic of mirror fragment from second level
/// </summary>
public class FragmentObject : BeamReciever
{
    /// <summary>
    /// Tolerance in degrees passed to MathExt.CompareVectorsAngle when deciding whether a hit
    /// normal matches the mirror's facing.
    /// </summary>
    private const float ANGLE_ACCURACY_DEG = 15f;

    public AnimationProxy animModel;
    public AnimationProxy animStatic;
    public Transform glow;
    public GameObject transparentColliderObject;
    public GameObject mirrorColliderObject;
    public ParticleSystem controlTutor;

    private Transform _rotationPart;
    private float _thickness;
    private float _width;
    /// <summary>
    /// Distance a passing beam travels through the fragment measured along the normal;
    /// GetRefractorOutlet divides it by the cosine of the incidence angle.
    /// </summary>
    private const float _surfaceThickness = 1f;
    private const float GLOW_SCALE_TIME = 0.25f;
    private bool _isGrownUp;

    private Collider _mirrorCollider;
    private Collider _transparentCollider;

    public override float shieldSize
    {
        get
        {
            return 80f;
        }
    }

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.FRAGMENT; }
    }

    protected override void PreConstructObject()
    {
        // Both colliders are cached here so the beam callbacks can compare hit collider names
        // against them.
        _mirrorCollider = mirrorColliderObject.GetComponent<Collider>();
        _transparentCollider = transparentColliderObject.GetComponent<Collider>();
    }

    protected override void PostConstructObject()
    {
        _isGrownUp = false;

        // Only fragments with static control react to a finished touch with the quake clip.
        if (_controlProxy.controlCaps == ControlType.STATIC)
        {
            _controlProxy.TouchEndedOnActivated_Event += Quake;
        }
    }

    public override void OnActivateFirst()
    {
        _controlProxy.activateByParent();
        // Concatenating an enum uses its member name, so the key sent here is "AchFRAGMENT".
        SingleScript<AchManager>.instance.UpdateAchievement("Ach" + objectType, null);
    }

    public override void StartBeam(BeamObject beam)
    {
        // Inactive fragments ignore a new beam; ProcessBeam and ReleaseBeam make no such check.
        if (_objectState == LevelObjectState.INACTIVE)
        {
            return;
        }
        // The match is by collider name, so any collider sharing the mirror collider's name takes
        // the mirror branch. A mirror hit that fails the facing test makes neither a reflection
        // nor a glow.
        if (beam.currentHitInfo.collider.name == _mirrorCollider.name)
        {
            if (IsTrueMirrorSurface(beam.currentHitInfo))
            {
                StartBeamAsMirror(beam);
            }
        }
        else
        {
            // The glow grow starts first, then the pass-through copy is made at once, without the
            // beam-amount condition the mirror path applies.
            SwitchOnGlow();
            StartBeamAsRefractor(beam);
        }
    }

    public override void ProcessBeam(BeamObject beam)
    {
        if (beam.currentHitInfo.collider.name == _mirrorCollider.name)
        {
            if (IsTrueMirrorSurface(beam.currentHitInfo))
            {
                ProcessBeamAsMirror(beam);
            }
        }
        else
        {
            ProcessBeamAsRefractor(beam);
        }
    }

    public override void ReleaseBeam(BeamObject beam)
    {
        // The last hit's collider picks the helper; both helpers end in DestroyReflection.
        if (beam.currentHitInfo.collider.name == _mirrorCollider.name)
        {
            ReleaseBeamAsMirror(beam);
        }
        else
        {
            ReleaseBeamAsRefractor(beam);
        }

#region Glow
        // Runs after this beam's child is gone, so the glow shrinks only if no other received beam
        // still has one.
        SwitchOffGlow();
#endregion
    }

    /// <summary>
    /// Is it surface faced to rotated beam
    /// </summary>
    /// <param name="hitInfo">RaycastHit information about colliding with surface</param>
    /// <returns>Is it surface faced to rotated beam</returns>
    public bool IsTrueMirrorSurface(RaycastHit hitInfo)
    {
        // Both vectors go through the same TransformDirection, a pure rotation, so the angle
        // between them equals the angle between the mirror's world forward and the world hit
        // normal.
        var origin = transform.TransformDirection(_mirrorCollider.transform.forward);
        var normal = transform.TransformDirection(hitInfo.normal);
        return MathExt.CompareVectorsAngle(normal, origin, ANGLE_ACCURACY_DEG);
    }

    #region Behaviors

    #region Mirror behavior
    /// <summary>
    /// It is beam recieve logic when beam is come to object like mirror
    /// </summary>
    /// <param name="beam">Recieved beam</param>
    private void StartBeamAsMirror(BeamObject beam)
    {
        // The beam-amount condition comes from the base class; without it no child is made at
        // start.
        if (_objectState != LevelObjectState.INACTIVE && isBeamAmountSatisfactory)
        {
            AddMirrorReflection(beam);
        }
    }

    /// <summary>
    /// Update 
    /// </summary>
    private void ProcessBeamAsMirror(BeamObject beam)
    {
        // A beam that already has a child is only re-aimed; one without gets a child once the
        // amount condition passes, so a mirror hit rejected at start can still reflect later.
        if (beam.reflection != null)
        {
            UpdateMirrorReflection(beam);
        }
        else if (isBeamAmountSatisfactory)
        {
            AddMirrorReflection(beam);
        }
    }

    private void ReleaseBeamAsMirror(BeamObject beam)
    {
        RemoveMirrorReflection(beam);
    }

    #region Subservient methods

    private void AddMirrorReflection(BeamObject beam)
    {
        // CreateCopy(this) makes a child beam owned by this object, and SetRelations links it as
        // beam.reflection, which UpdateMirrorReflection then reads.
        beam.SetRelations(beam.CreateCopy(this));
        UpdateMirrorReflection(beam);
    }

    private void UpdateMirrorReflection(BeamObject beam)
    {
        beam.reflection.SetOrigin(beam.currentHitInfo.point);
        // Vector3.Reflect flips the part along the normal: direction (1, 0, -1) hitting normal (0,
        // 0, 1) leaves as (1, 0, 1). The new origin is the hit point itself.
        beam.reflection.SetDirection(Vector3.Reflect(beam.direction, beam.currentHitInfo.normal));
        beam.reflection.Act();
    }

    private void RemoveMirrorReflection(BeamObject beam)
    {
        beam.DestroyReflection();
    }

    #endregion

    #endregion

    #region Refactor behavior

    /// <summary>
    /// It is beam recieve logic when beam is come to object like refractor
    /// </summary>
    /// <param name="beam">Recieved beam</param>
    private void StartBeamAsRefractor(BeamObject beam)
    {
        AddRefractorReflection(beam);
    }

    private void ProcessBeamAsRefractor(BeamObject beam)
    {
        if (beam.reflection != null)
        {
            UpdateRefractorReflection(beam);
        }
        else if (isBeamAmountSatisfactory)
        {
            AddRefractorReflection(beam);
        }
    }

    private void ReleaseBeamAsRefractor(BeamObject beam)
    {
        RemoveRefractorReflection(beam);
    }

    #region Subservient methods

    private void AddRefractorReflection(BeamObject beam)
    {
        beam.SetRelations(beam.CreateCopy(this));
        UpdateRefractorReflection(beam);
    }

    private void UpdateRefractorReflection(BeamObject beam)
    {
        if (beam.reflection != null)
        {
            beam.reflection.SetOrigin(GetRefractorOutlet(beam));
            // The pass-through copy keeps the incoming direction unchanged; only its origin moves
            // to the far side.
            beam.reflection.SetDirection(beam.direction);
            beam.reflection.Act();
        }
    }

    private void RemoveRefractorReflection(BeamObject beam)
    {
        beam.DestroyReflection();
    }

    #endregion

    private Vector3 GetRefractorOutlet(BeamObject beam)
    {
        var inlet = beam.currentHitInfo.point;
        var dir = beam.direction;
        var normal = beam.currentHitInfo.normal;
        // Incidence angle in degrees between the beam and the inward normal, so a head-on hit
        // gives 0. Then far = 1 / cos: 0 degrees gives 1 and 60 degrees gives 2, and with a unit
        // direction the outlet lies that far along the beam. The distance grows without bound as
        // the angle nears 90 degrees.
        var angle = Vector3.Angle(dir, -normal);
        var far = _surfaceThickness / Mathf.Cos(angle * Mathf.PI / 180);
        var outlet = inlet + dir * far;

        return outlet;
    }

    #endregion

    #region glow setup

    private void SwitchOffGlow()
    {
        // Shrinking starts only when no received beam keeps a child; StopAllCoroutines cancels a
        // grow still running so two scaling coroutines never overlap.
        if (_recievedBeams.Count == 0 || _recievedBeams.All(x => x.reflection == null))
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
        // Cleared at the start of every grow or shrink and set again only when a grow reaches full
        // size.
        _isGrownUp = false;

        float curScale = glow.transform.localScale.x;

        if (up)
            SoundManager.PlaySound(this, "PrismBurn", false);
        else
            SoundManager.StopSound(this, "PrismBurn");

        while (true)
        {
            // Scale moves 4 units per second, so 0 to 1 takes about a quarter second, e.g. 0.25
            // after 1/16 s.
            if (up && curScale < 1f)
                curScale += 4f * Time.deltaTime;
            else if (!up && curScale > 0f)
                curScale -= 4f * Time.deltaTime;

            // Full size snaps the scale to exactly 1 and raises the level's new-beam event; a
            // shrink snaps x and y to 0 and keeps z at 1.
            if (up && curScale >= 1f)
            {
                glow.localScale = Vector3.one;
                _isGrownUp = up;
                SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
                yield break;
            }
            else if (!up && curScale <= 0f)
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
            // The renderer leaves the batcher while the quake clip plays; OnStaticAnimEnded puts
            // it back.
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
        // The activation clip and sounds start or reverse only while the object is still inactive;
        // after its state moves on these calls do nothing.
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
            SoundManager.PlaySound(this, "FragmentOpen", false);
        }
    }

    private void StopSound()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, "FragmentOpen");
        }
    }
}
