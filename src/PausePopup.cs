/// <summary>
/// Pause menu. Opening hides GameGUI and pauses GameManager, and closing always resumes it. Menu
/// and Restart set _isSceneOut, disable input and start a faded unload to the menu or the level
/// before hiding the popup, so CloseGUI then skips showing GameGUI again. Menu also increases the
/// rate counter, finishes the game, passes false to MainMenuManager.EnableMainMenuOnLoad and stops
/// the music.
/// </summary>
public class PausePopup : PopupBase
{
	private bool _isSceneOut;

	public override void BuildGUI()
	{
		SingleScript<GameGUI>.instance.gameObject.SetActive(false);
		SingleScript<GameManager>.instance.OnPause();
		AnalyticsManager.LogEventSimple("Pause menu", false);
	}

	protected override void CloseGUI()
	{
		SingleScript<GameManager>.instance.OnResume();
		if (!this._isSceneOut)
		{
			SingleScript<GameGUI>.instance.gameObject.SetActive(true);
		}
	}

	public void OnResume()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	public void OnMenu()
	{
		this._isSceneOut = true;
		NonScriptableSingleton<RateManager>.instance.IncreaseTransitionCounter();
		SingleScript<InputManager>.instance.SetEnable(false, new InputListener[0]);
		SingleScript<GameManager>.instance.OnFinish();
		MainMenuManager.EnableMainMenuOnLoad(false);
		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.MENU);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
		SoundManager.StopMusic("Embient", true);
	}

	public void OnRestart()
	{
		this._isSceneOut = true;
		SingleScript<InputManager>.instance.SetEnable(false, new InputListener[0]);
		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.LEVEL);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
