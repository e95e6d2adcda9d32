using UnityEngine;

/// <summary>
/// The character of a level and the source of its beam, which leaves from the player's position
/// along its forward direction and is traced again on every new-beam event.
/// </summary>
public class Player : SingleScript<Player>, IControlable
{
    public AnimationProxy animModel;
    /// <summary>
    /// The clips PlayClip plays, by index.
    /// </summary>
    public string[] clips;

    private BeamObject _beam;

    private void Start()
    {
        _beam = BeamObject.CreateBeam(BeamIntensity.NORMAL, BeamColor.WHITE, this);
        SingleScript<LevelDummyHolder>.instance.NewBeam_Event += Recast;
        Recast();
    }

    private void Recast()
    {
        _beam.SetOrigin(transform.position);
        _beam.SetDirection(transform.forward);
        _beam.Act();
    }

    public void PlayClip(int clip)
    {
        animModel.playClip(clips[clip]);
    }
}
