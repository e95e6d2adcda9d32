using UnityEngine;

/// <summary>
/// Plays the clips of the legacy Animation on its object.
/// </summary>
public class AnimationProxy : CustomBehaviour
{
    public bool isPlaying
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    public void playClip(string clip, AnimPlayMode mode = AnimPlayMode.FORWARD, float startTime = 0f)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void playClip(string clip, float speed, AnimPlayMode mode)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void stopPlaying()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
