/*
 * Level-select buttons. Back zooms the camera out from a level view, or from the world view
 * returns to the main menu popup; Next and Prev move the camera between worlds. Show always turns
 * Back on and offers Next or Prev only in world view, when a further world exists that way.
 */
using UnityEngine;
using System;

public class MenuGUI : SingleScript<MenuGUI>
{
    public GameObject backButton;
    public GameObject nextButton;
    public GameObject prevButton;
    public GameObject gamepadHintLevels;
    public GameObject gamepadHintWorlds;

	private Boolean _isShowing;
	
	//prop
	public Boolean isShowing {get {return _isShowing;}}
	
	#region Messages
	
	//init
	void Awake()
    {
        InitialiseInstance();
    }

    void Start()
    {
    }
	
	private void OnBack()
	{
		if (SingleScript<CameraController>.instance.isWorldView)
		{
			Hide();
			NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.MAIN_MENU);
        }
		else
		{
			SingleScript<CameraController>.instance.OutZoom();
		}
	}
	#endregion

	private void OnNext()
	{
		SingleScript<CameraController>.instance.MoveToNext();
	}

	private void OnPrev()
	{
		SingleScript<CameraController>.instance.MoveToPrev();
	}
	#region Methods

	//public
	public void Hide()
	{
		// Hide also switches off the gamepad hints, which Show does not turn back on.
		_isShowing = false;
		
        backButton.SetActive(false);
        nextButton.SetActive(false);
        prevButton.SetActive(false);
        gamepadHintLevels.SetActive(false);
        gamepadHintWorlds.SetActive(false);
	}
	
	public void Show()
	{
		_isShowing = true;
		
        backButton.SetActive(true);

        // Next is hidden on the last world.
        if (SingleScript<MainMenuManager>.instance.currentWorldNum < GameConstants.WORLDS_COUNT - 1 && SingleScript<CameraController>.instance.isWorldView)
            nextButton.SetActive(true);
        // Prev needs a world before the current one.
        if (SingleScript<MainMenuManager>.instance.currentWorldNum > 0 && SingleScript<CameraController>.instance.isWorldView)
            prevButton.SetActive(true);
    }

    #endregion
}
