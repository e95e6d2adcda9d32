using UnityEngine;

/// <summary>
/// A star of the level, flown onto the bud at the finale.
/// </summary>
public class StarController : CustomBehaviour
{
    public AnimationProxy animModel;
    public HaloProxy haloProxy;
    public ParticleSystem placeParticles;

    public void PlayTracerParticles(bool play)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void PlayFlySound()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void PlayInstSound()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
