using UnityEngine;

/// <summary>
/// The settings: sound and music switched on and off, and the ways to the languages and the
/// credits. Each check mark shows the saved setting.
/// </summary>
public class SettingsPopup : PopupBase
{
	public CheckButton soundButton;

	public CheckButton musicButton;

	public override void BuildGUI()
	{
		ShowCheck(soundButton, SoundType.SOUNDS);
		ShowCheck(musicButton, SoundType.MUSIC);
	}

	private void OnSound()
	{
		Switch(soundButton, SoundType.SOUNDS);
	}

	private void OnMusic()
	{
		Switch(musicButton, SoundType.MUSIC);
	}

	private void OnLanguage()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LANGUAGE, true);
	}

	private void OnCredits()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.CREDITS, true);
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	private void Switch(CheckButton button, SoundType type)
	{
		SoundManager.SwitchSound(type, !SaveManager.GetSoundSettings(type));
		ShowCheck(button, type);
	}

	private void ShowCheck(CheckButton button, SoundType type)
	{
		if (SaveManager.GetSoundSettings(type))
			button.Activate();
		else
			button.Deactivate();
	}
}
