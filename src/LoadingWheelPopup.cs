/// <summary>
/// While open, it hides the menu GUI, or failing that the game GUI, and closing shows that GUI
/// again; both steps are skipped when PopupManager.isPopup is true.
/// </summary>
public class LoadingWheelPopup : PopupBase
{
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
}
