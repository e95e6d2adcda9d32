using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level object that beams hit. A beam is added to _recievedBeams before StartBeam and removed
/// before ReleaseBeam; the first beam that comes starts the activation, the last one that leaves
/// breaks it.
/// </summary>
public abstract class BeamReciever : LevelObject, IControlable
{
    public BeamColor dependColor;
    /// <summary>
    /// Read after PreConstructObject, so a subclass can turn the shield off there.
    /// </summary>
    protected bool needShield = true;
    protected List<BeamObject> _recievedBeams = new List<BeamObject>();

    public virtual float shieldSize
    {
        get { return 80f; }
    }

    public virtual Vector3 shieldOffset
    {
        get { return Vector3.zero; }
    }

    /// <summary>
    /// True when a beam reaches the object and it has been activated, so it may pass beams on.
    /// </summary>
    protected bool isBeamAmountSatisfactory
    {
        get { return _recievedBeams.Count > 0 && _objectState != LevelObjectState.INACTIVE; }
    }

    /// <summary>
    /// A beam starts hitting this object.
    /// </summary>
    public virtual void StartBeam(BeamObject beam) { }

    /// <summary>
    /// A beam that still hits this object was traced again.
    /// </summary>
    public virtual void ProcessBeam(BeamObject beam) { }

    /// <summary>
    /// A beam left this object; beam.targetObject may still be this object.
    /// </summary>
    public virtual void ReleaseBeam(BeamObject beam) { }

    internal void AddBeam(BeamObject beam)
    {
        _recievedBeams.Add(beam);
        if (_recievedBeams.Count == 1) StartActivation(true);
        StartBeam(beam);
    }

    internal void RemoveBeam(BeamObject beam)
    {
        _recievedBeams.Remove(beam);
        ReleaseBeam(beam);
        if (_recievedBeams.Count == 0) StartActivation(false);
    }

    /// <summary>
    /// The base makes one of dependColor over the object when needShield is left on.
    /// </summary>
    internal override void ConstructShield()
    {
        if (needShield) CreateShield(dependColor, transform.position + shieldOffset, shieldSize);
    }

    /// <summary>
    /// A shield of the given colour, parented to this object; it starts switched off, as a switched-on
    /// one stops every beam but those that the object takes in.
    /// </summary>
    protected void CreateShield(BeamColor colour, Vector3 position, float size)
    {
        GameObject so = Instantiate(Resources.Load("Prefabs/BeamShield"), position, Quaternion.identity) as GameObject;
        so.layer = LayerMask.NameToLayer("FuckingPrismCollider");
        so.transform.parent = transform;
        so.GetComponent<Renderer>().material.color = ValuesConverter.GetColour(colour);
        BeamShield shield = so.GetComponent<BeamShield>();
        shield.SetShield(size);
        shield.ActivateShield(false);
    }
}
