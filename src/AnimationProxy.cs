using UnityEngine;

/// <summary>
/// Plays the clips of the legacy Animation on its object, forward or reversed. A clip played again
/// runs on from where it is, so a reversed activation winds back from the point it had reached.
/// </summary>
public class AnimationProxy : CustomBehaviour
{
    public bool isPlaying
    {
        get { return GetComponent<Animation>().isPlaying; }
    }

    public void playClip(string clip, AnimPlayMode mode = AnimPlayMode.FORWARD)
    {
        playClip(clip, 1f, mode);
    }

    /// <summary>
    /// Starts the clip at startTime, in seconds.
    /// </summary>
    public void playClip(string clip, AnimPlayMode mode, float startTime)
    {
        GetComponent<Animation>()[clip].time = startTime;
        playClip(clip, 1f, mode);
    }

    public void playClip(string clip, float speed, AnimPlayMode mode)
    {
        Animation anim = GetComponent<Animation>();
        anim[clip].speed = mode == AnimPlayMode.REVERSE ? -speed : speed;
        anim.Play(clip);
    }

    public void stopPlaying()
    {
        GetComponent<Animation>().Stop();
    }
}
