/*
 * Offers sign-in to Google Play. When the device is online, OnGPlus starts a connection, and the
 * popup closes once the player-connected event arrives.
 */
using UnityEngine;

public class GooglePopup : PopupBase
{
	public TextMesh text;

	/// <summary>
	/// True while OnPlayerConnected is attached, so CloseGUI detaches it only when a connection is
	/// still pending.
	/// </summary>
	private bool _inProcess;

	public override void BuildGUI()
	{
		text.text = LocaleManager.GetText("google.signin");
	}

	protected override void CloseGUI()
	{
		if (_inProcess)
		{
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
		}
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	private void OnGPlus()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.INET, true);
		}
		else
		{
			_inProcess = true;
			GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
	}

	private void OnPlayerConnected()
	{
		GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
		_inProcess = false;
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
