using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level object that beams hit. A beam is added to _recievedBeams before StartBeam and removed
/// before ReleaseBeam.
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
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public virtual Vector3 shieldOffset
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// True when enough beams reach the object.
    /// </summary>
    protected bool isBeamAmountSatisfactory
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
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

    protected void CreateShield(BeamColor colour, Vector3 position, float size)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
