using UnityEngine;

/// <summary>
/// A light beam: origin, direction, colour, intensity and type, traced by raycast onto the
/// receivers it hits, with an optional reflection that continues it. Its object lies at the origin
/// along the direction, stretched to the hit point.
/// </summary>
public class BeamObject : CustomBehaviour
{
    private const float MAX_LENGTH = 5000f;
    private const string SHIELD_LAYER = "FuckingPrismCollider";

    private Vector3 _origin;
    private Vector3 _direction = Vector3.forward;
    private BeamIntensity _intensity;
    private BeamColor _colour;
    private BeamType _type;
    private int _mask = OrdinaryMask;
    private BeamObject _reflection;
    private BeamObject _sourceBeam;
    private RaycastHit _currentHitInfo;
    private BeamRecieverHolder _currentRecieverHolder;
    private BeamReciever _targetObject;
    private bool _hasTargetChanged;

    /// <summary>
    /// Every layer a raycast sees by default but the stars: a switched-on shield stops the beam.
    /// </summary>
    private static int OrdinaryMask
    {
        get { return Physics.DefaultRaycastLayers & ~(1 << LayerMask.NameToLayer(StarController.LAYER)); }
    }

    /// <summary>
    /// An ordinary colourable beam owned by owner.
    /// </summary>
    public static BeamObject CreateBeam(BeamIntensity intensity, BeamColor colour, IControlable owner)
    {
        BeamObject beam = CreateBeam(BeamType.NORMAL, owner);
        beam.SetColor(colour);
        beam.SetIntensity(intensity);
        return beam;
    }

    /// <summary>
    /// A special-type beam owned by owner: normal intensity, plain colour.
    /// </summary>
    public static BeamObject CreateBeam(BeamType type, IControlable owner)
    {
        GameObject go = new GameObject("Beam");
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Particles/Additive"));
        BeamObject beam = go.AddComponent<BeamObject>();
        beam._type = type;
        beam.SetColor(BeamColor.WHITE);
        beam.SetIntensity(BeamIntensity.NORMAL);
        return beam;
    }

    /// <summary>
    /// The continuation of this beam; null when there is none.
    /// </summary>
    public BeamObject reflection { get { return _reflection; } }

    /// <summary>
    /// The beam this one continues; null for a root beam.
    /// </summary>
    public BeamObject sourceBeam { get { return _sourceBeam; } }

    public Vector3 direction { get { return _direction; } }

    public RaycastHit currentHitInfo { get { return _currentHitInfo; } }

    public BeamRecieverHolder currentRecieverHolder { get { return _currentRecieverHolder; } }

    /// <summary>
    /// True only on the trace where the beam has just switched target.
    /// </summary>
    public bool hasTargetChanged { get { return _hasTargetChanged; } }

    public BeamReciever targetObject { get { return _targetObject; } }

    public BeamIntensity Intensity { get { return _intensity; } }

    public BeamColor Colour { get { return _colour; } }

    public BeamType RayType { get { return _type; } }

    /// <summary>
    /// An unlinked copy with the same colour, intensity and type, owned by owner.
    /// </summary>
    public BeamObject CreateCopy(IControlable owner)
    {
        BeamObject copy = CreateBeam(_intensity, _colour, owner);
        copy._type = _type;
        return copy;
    }

    /// <summary>
    /// Links reflection as this beam's continuation; one it had before is destroyed, as nothing
    /// would trace it again.
    /// </summary>
    public void SetRelations(BeamObject reflection)
    {
        if (_reflection != reflection) DestroyReflection();
        _reflection = reflection;
        reflection._sourceBeam = this;
    }

    /// <summary>
    /// Destroys the reflection and the chain after it; safe when there is none.
    /// </summary>
    public void DestroyReflection()
    {
        if (_reflection != null)
        {
            BeamObject reflection = _reflection;
            _reflection = null;
            reflection.DestroySelf();
        }
    }

    /// <summary>
    /// Releases the target first, so it can drop what it made of this beam, then the chain after.
    /// </summary>
    public void DestroySelf()
    {
        BeamReciever target = _targetObject;
        _targetObject = null;
        _currentRecieverHolder = null;
        if (target != null) target.RemoveBeam(this);
        DestroyReflection();
        Destroy(gameObject);
    }

    public void SetOrigin(Vector3 origin)
    {
        _origin = origin;
    }

    public void SetDirection(Vector3 direction)
    {
        _direction = direction.normalized;
    }

    public void SetColor(BeamColor colour)
    {
        _colour = colour;
        GetComponent<Renderer>().material.color = ValuesConverter.GetColour(colour);
    }

    public void SetIntensity(BeamIntensity intensity)
    {
        _intensity = intensity;
    }

    /// <summary>
    /// Traces the beam again and tells the receivers it starts, keeps or stops hitting; the stars
    /// it passes on its way light up. A receiver that loses the beam still sees the hit it had, and
    /// the new target already.
    /// </summary>
    public void Act()
    {
        RaycastHit hit;
        bool isHit = Physics.Raycast(_origin, _direction, out hit, MAX_LENGTH, _mask);
        BeamRecieverHolder holder = isHit ? hit.collider.GetComponent<BeamRecieverHolder>() : null;
        BeamReciever target = holder != null ? holder.reciever : null;
        float length = isHit ? hit.distance : MAX_LENGTH;

        transform.position = _origin;
        transform.rotation = Quaternion.LookRotation(_direction);
        transform.localScale = new Vector3(_intensity == BeamIntensity.FAT ? 2f : 1f, 1f, length);

        foreach (RaycastHit starHit in Physics.RaycastAll(new Ray(_origin, _direction), length, 1 << LayerMask.NameToLayer(StarController.LAYER)))
            StarsManager.Light(starHit.collider.GetComponent<StarController>());

        _hasTargetChanged = holder != _currentRecieverHolder || target != _targetObject;
        if (_hasTargetChanged)
        {
            BeamReciever old = _targetObject;
            _currentRecieverHolder = holder;
            _targetObject = target;
            if (old != null) old.RemoveBeam(this);
            _currentHitInfo = hit;
            if (target != null) target.AddBeam(this);
        }
        else
        {
            _currentHitInfo = hit;
            if (target != null) target.ProcessBeam(this);
        }
    }

    /// <summary>
    /// Lets the beam pass the BeamShield layer "FuckingPrismCollider": the beam that an object takes
    /// in goes through the shield that the object raises against the others.
    /// </summary>
    public void SwitchMaskToFuckingShield()
    {
        _mask = OrdinaryMask & ~(1 << LayerMask.NameToLayer(SHIELD_LAYER));
    }

    public void SwitchMaskToOrdinary()
    {
        _mask = OrdinaryMask;
    }
}
