using UnityEngine;

/// <summary>
/// A light beam: origin, direction, colour, intensity and type, traced by raycast onto the
/// receivers it hits, with an optional reflection that continues it.
/// </summary>
public class BeamObject : CustomBehaviour
{
    /// <summary>
    /// An ordinary colourable beam owned by owner.
    /// </summary>
    public static BeamObject CreateBeam(BeamIntensity intensity, BeamColor colour, IControlable owner)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    /// <summary>
    /// A special-type beam owned by owner.
    /// </summary>
    public static BeamObject CreateBeam(BeamType type, IControlable owner)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    /// <summary>
    /// The continuation of this beam; null when there is none.
    /// </summary>
    public BeamObject reflection
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// The beam this one continues; null for a root beam.
    /// </summary>
    public BeamObject sourceBeam
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public Vector3 direction
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public RaycastHit currentHitInfo
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public BeamRecieverHolder currentRecieverHolder
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// True only on the trace where the beam has just switched target.
    /// </summary>
    public bool hasTargetChanged
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public BeamReciever targetObject
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public BeamIntensity Intensity
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public BeamColor Colour
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public BeamType RayType
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// An unlinked copy with the same colour, intensity and type, owned by owner.
    /// </summary>
    public BeamObject CreateCopy(IControlable owner)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SetRelations(BeamObject reflection)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    /// <summary>
    /// Safe when there is no reflection.
    /// </summary>
    public void DestroyReflection()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void DestroySelf()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SetOrigin(Vector3 origin)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SetDirection(Vector3 direction)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SetColor(BeamColor colour)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SetIntensity(BeamIntensity intensity)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    /// <summary>
    /// Traces the beam again and tells the receivers it starts, keeps or stops hitting.
    /// </summary>
    public void Act()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    /// <summary>
    /// Lets the raycast hit the BeamShield layer "FuckingPrismCollider".
    /// </summary>
    public void SwitchMaskToFuckingShield()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SwitchMaskToOrdinary()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
