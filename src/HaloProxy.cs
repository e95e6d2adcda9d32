using System;
using UnityEngine;

/// <summary>
/// The glow around a level object.
/// </summary>
public class HaloProxy : CustomBehaviour
{
    /// <summary>
    /// The glow-up has completed.
    /// </summary>
    public event Action Activate_Event;
    /// <summary>
    /// The glow-down has completed.
    /// </summary>
    public event Action Deactivate_Event;

    public void GlowUp()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void GlowDown()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void UpdateParams(HaloProxyParams haloParams)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void UpdatePosition()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void UpdatePosition(Vector3 position)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
