using UnityEngine;

/// <summary>
/// Blocker on the layer "FuckingPrismCollider" around an object that re-emits a beam.
/// </summary>
public class BeamShield : CustomBehaviour
{
    public void SetShield(float size)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void ActivateShield(bool active)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
