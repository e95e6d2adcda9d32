/*
 * Button that reacts to touch down and touch up by sending named messages to a target object, and
 * swaps between its normal and pressed child bodies. Holding it longer than reactionTime sends
 * helperMethod once, and every message it sends also raises OnAction_Event.
 */
using System;
using System.Linq;
using UnityEngine;

public class GolButton : CustomBehaviour
{
	public enum ReactionType
	{
		UP,
		DOWN
	}

	public GamepadButtonControl gamepadControl;

	public bool selectedByGamepadBtDefault;

	public bool notSelectableByGamepad;

	public GameObject target;

	public string invokeOnDown;

	public string invokeOnUp;

	public float reactionTime = -1f;

	public string helperMethod;

	public bool playSound = true;

	protected GameObject buttonOn;

	protected GameObject buttonOff;

	protected GameObject selector;

	private float _startTouchTime;

	private bool _isInAction;

	public event Action OnAction_Event;

	public void Awake()
	{
		Transform[] allChildren = this.transform.GetAllChildren();
		// First throws if no child has this exact name, so both bodies are required. The selector
		// is optional and starts hidden.
		buttonOff = allChildren.First((Transform x) => x.name == "button_body").gameObject;
		buttonOn = allChildren.First((Transform x) => x.name == "button_body_ON").gameObject;
		Transform selectorTransform = this.transform.FindChild("button_selector");
		if (selectorTransform != null)
		{
			selector = selectorTransform.gameObject;
			selector.SetActive(false);
		}
	}

	public void OnTouchDown()
	{
		_isInAction = true;
		// An empty name skips the down message.
		if (invokeOnDown != string.Empty)
		{
			OnAction(invokeOnDown);
		}
		SwitchButtonOn(true);
		_startTouchTime = Time.time;
	}

	public void OnTouchUp()
	{
		// The up message is sent even if a hold action already fired during this press.
		if (invokeOnUp != string.Empty)
		{
			OnAction(invokeOnUp);
		}
		if (playSound)
		{
			SoundManager.PlaySound("Button", false);
		}
		SwitchButtonOn(false);
		_isInAction = false;
	}

	private void Update()
	{
		// With reactionTime 0.5, a press still held after half a second sends helperMethod.
		// OnAction clears _isInAction, so this fires only once per press. The default of -1 turns
		// the feature off.
		if (_isInAction && reactionTime > 0f && Time.time - _startTouchTime > reactionTime)
		{
			OnAction(helperMethod);
		}
	}

	public void OnFree()
	{
		SwitchButtonOn(false);
		_isInAction = false;
	}

	private void OnAction(string method)
	{
		_isInAction = false;
		if (target != null)
		{
			// DontRequireReceiver means a target without the named method is ignored rather than
			// reported.
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogError("Target is null!");
		}
		SwitchButtonOn(false);
		if (this.OnAction_Event != null)
		{
			this.OnAction_Event();
		}
	}

	private void SwitchButtonOn(bool on)
	{
		if (buttonOn != null)
		{
			buttonOn.gameObject.SetActive(on);
		}
		if (buttonOff != null)
		{
			buttonOff.gameObject.SetActive(!on);
		}
	}
}
