/*
 * Linear local-position tween built on UITweener; Begin starts a TweenPosition toward pos that
 * calls the named method on target when done.
 */
using UnityEngine;

public class AdvancedTweener : UITweener 
{
    public Vector3 from;
    public Vector3 to;

	/// <summary>
	/// A factor of 0.25 puts the object at 0.75 from plus 0.25 to.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) 
    {
		transform.localPosition = from * (1 - factor) + to * factor;
	}

	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos, GameObject target, string method)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
		comp.to = pos;
        comp.eventReceiver = target;
		comp.callWhenFinished = method;

		return comp;
	}
}
