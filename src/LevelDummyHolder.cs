using System;
using UnityEngine;

/// <summary>
/// Holds the level scene's shared objects and the new-beam event.
/// </summary>
public class LevelDummyHolder : SingleScript<LevelDummyHolder>
{
    public GameObject skipHelper;
    public Transform BackgroundPlane2;
    public Renderer back2;

    public event Action NewBeam_Event;

    /// <summary>
    /// Raises NewBeam_Event so that every beam is traced again.
    /// </summary>
    public void GenerateNewBeamEvent()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
