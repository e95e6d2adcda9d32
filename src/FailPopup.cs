/*
 * Shows an error message whose title SetUp picks from the failure type. While the popup is open,
 * the menu GUI, or failing that the game GUI, is hidden, and CloseGUI shows the same one again.
 * Both steps run only when PopupManager.isPopup is false.
 */
using UnityEngine;

public class FailPopup : PopupBase
{
	public TextMesh titleText;

	public override void BuildGUI()
	{
		if (!NonScriptableSingleton<PopupManager>.instance.isPopup)
		{
			if (!SingleScript<MenuGUI>.isNull)
			{
				SingleScript<MenuGUI>.instance.Hide();
			}
			else if (!SingleScript<GameGUI>.isNull)
			{
				SingleScript<GameGUI>.instance.gameObject.SetActive(false);
			}
		}
	}

	protected override void CloseGUI()
	{
		if (!NonScriptableSingleton<PopupManager>.instance.isPopup)
		{
			if (!SingleScript<MenuGUI>.isNull)
			{
				SingleScript<MenuGUI>.instance.Show();
			}
			else if (!SingleScript<GameGUI>.isNull)
			{
				SingleScript<GameGUI>.instance.gameObject.SetActive(true);
			}
		}
	}

	public void SetUp(FailPopupTypes type)
	{
		// A type not listed here leaves the title text unchanged.
		switch (type)
		{
			case FailPopupTypes.SERV:
				titleText.text = LocaleManager.GetText("GooglePlayFail");
				break;
			case FailPopupTypes.FB:
				titleText.text = LocaleManager.GetText("FacebookFail");
				break;
			case FailPopupTypes.TWITTER:
				titleText.text = LocaleManager.GetText("TwitterFail");
				break;
			case FailPopupTypes.INET:
				titleText.text = LocaleManager.GetText("InternetFail");
				break;
			case FailPopupTypes.G_P:
				titleText.text = LocaleManager.GetText("GooglePlusFail");
				break;
		}
	}

	private void OnOK()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
