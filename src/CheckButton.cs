/*
 * Button with a checkbox that Activate and Deactivate show or hide; Awake swaps in the back on and
 * off objects when they are set.
 */
using UnityEngine;

public class CheckButton : GolButton
{
	public GameObject checkBox;

	public GameObject backButtonOn;
	public GameObject backButtonOff;
	
	public void Awake()
	{
		if (backButtonOn != null)
		{
			buttonOn = backButtonOn;
		}
		if (backButtonOff != null)
		{
			buttonOff = backButtonOff;
		}
	}
	
	#region Methods
	//public
	public void Activate()
	{
			checkBox.SetActive(true);
	}
	
	public void Deactivate()
	{
			checkBox.SetActive(false);
	}
	#endregion
}
