// Stand-in for NGUI's tween (UITweener, TweenPosition); it does the plain thing only: moves over time and reports the end.
using UnityEngine;

/// <summary>
/// Runs a tween over duration seconds: each frame OnUpdate gets the clamped factor; at the end
/// callWhenFinished is sent to eventReceiver once and the tween disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float _elapsed;
    private bool _finished;

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>
    /// Adds the tween to go, or reuses the one it has, sets the duration and starts it over.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.duration = duration;
        comp._elapsed = 0f;
        comp._finished = false;
        comp.enabled = true;
        return comp;
    }

    protected void Update()
    {
        if (_finished) return;

        _elapsed += Time.deltaTime;
        float factor = duration > 0f ? Mathf.Max(0f, Mathf.Min(1f, _elapsed / duration)) : 1f;
        bool isFinished = factor >= 1f;
        OnUpdate(factor, isFinished);

        if (isFinished)
        {
            _finished = true;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
            }
            enabled = false;
        }
    }
}

/// <summary>
/// Moves its object's localPosition from from to to.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        position = from * (1f - factor) + to * factor;
    }
}
