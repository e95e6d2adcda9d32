/*
 * Asks whether to leave the app. OK hides the popup, passes true to NotificationManager.OnPause
 * and then quits; Cancel only hides the popup.
 */
using UnityEngine;

public class ExitPopup : PopupBase
{
	public TextMesh text;

	public override void BuildGUI()
	{
		text.text = LocaleManager.GetText("exit.text");
	}

	private void OnOK()
	{
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup(true);
		NotificationManager.OnPause(true);
		Application.Quit();
	}

	private void OnCancel()
	{
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup(true);
	}
}
