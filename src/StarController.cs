using UnityEngine;

/// <summary>
/// A star of the level, lit by a beam that passes it and flown onto the bud at the finale. Its
/// collider is on the "Star" layer, which only the beams' star check sees.
/// </summary>
public class StarController : CustomBehaviour
{
    internal const string LAYER = "Star";

    public AnimationProxy animModel;
    public HaloProxy haloProxy;
    public ParticleSystem placeParticles;
    public ParticleSystem tracerParticles;

    private void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer(LAYER);
    }

    internal void Light()
    {
        haloProxy.GlowUp();
        animModel.playClip("active");
        SoundManager.PlaySound(this, "StarLight");
    }

    public void PlayTracerParticles(bool play)
    {
        if (play) tracerParticles.Play();
        else tracerParticles.Stop();
    }

    public void PlayFlySound()
    {
        SoundManager.PlaySound(this, "StarFly");
    }

    public void PlayInstSound()
    {
        SoundManager.PlaySound(this, "StarInst");
    }
}
