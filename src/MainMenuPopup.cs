/*
 * Main menu popup that shows the firefly energy count and buttons to play, open settings, the shop
 * and achievements, or open outside pages. BuildGUI attaches OnUpdateEnergy to
 * PurchaseProcessor.UpdateEnergy_Event and CloseGUI detaches it, so the counter follows energy
 * changes only while the menu is open. Buttons that open web pages first check reachability and
 * show the matching failure popup when the device is offline.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuPopup : PopupBase
{
	public GameObject fireflyButton;

	public GameObject facebookButton;

	public GameObject twitterButton;

	public GameObject gameCenterButton;

	public GameObject elnodorButton;

	public TextMesh counterFF;

	public GameObject amazonDestroy;

	public GameObject[] amazonMove;

	public override void BuildGUI()
	{
		this.counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();
		PurchaseProcessor.UpdateEnergy_Event += this.OnUpdateEnergy;
		this.CheckBtn();
		AnalyticsManager.LogEventSimple("Go to main menu", false);
	}

	public override void RefreshGUI()
	{
		this.CheckBtn();
	}

	protected override void CloseGUI()
	{
		PurchaseProcessor.UpdateEnergy_Event -= this.OnUpdateEnergy;
	}

	public void OnPlay()
	{
		// Outside the opening scene, Play zooms the camera to the current world and logs its
		// one-based number, so world index 1 is logged as "2". In the opening scene it starts the
		// cutscene unless the cutscene has finished.
		if (Application.loadedLevelName != "CSOpening")
		{
			SingleScript<CameraController>.instance.ZoomToCurrent();
			Dictionary<string, string> analyticsArgs = new Dictionary<string, string>();
			analyticsArgs.Add("TREE_NAME: ", (SingleScript<MainMenuManager>.instance.currentWorldNum + 1).ToString());
			AnalyticsManager.LogEventWithArgs("Go to level select menu", analyticsArgs, false);
		}
		else if (!SingleScript<CSOpenCutscene>.instance.isFinished)
		{
			SingleScript<CSOpenCutscene>.instance.StartCS();
		}
		// The popup is hidden in every branch.
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	public void OnSettings()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.SETTINGS, true);
	}

	private void OnFirefly()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.FIREFLY, true);
	}

	private void OnUpdateEnergy()
	{
		this.counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();
	}

	private void OnGameCenter()
	{
		AnalyticsManager.LogEventSimple("GameCenter visit", false);
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.ACHIEVMENTS, true);
	}

	private void OnElnodor()
	{
		AnalyticsManager.LogEventSimple("Go to Moregames", false);
		// The visit is logged before the reachability check, so taps made while offline are
		// counted too.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.INET, true);
		}
		else
		{
			Debug.Log("Open URL " + GlobalConfig.ELNODOR_URL);
			Application.OpenURL(GlobalConfig.ELNODOR_URL);
		}
	}

	private void OnFacebook()
	{
		// As with the other page buttons, logging happens before the offline check.
		AnalyticsManager.LogFacebook("Open page");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.FB, true);
		}
		else
		{
			OpenFacebook();
		}
	}

	private void OnTwitter()
	{
		AnalyticsManager.LogTwitter("Open page");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.TWITTER, true);
		}
		else
		{
			OpenTwitter();
		}
	}

	private void OnApplicationPause(bool pause)
	{
	}

	private void OpenFacebook()
	{
		// If the native app package is installed, its URI scheme is opened; otherwise the web page
		// is opened.
		if (SysCommon.IsPackageAppPresent("com.facebook.katana"))
		{
			Application.OpenURL("fb://page/YOUR_FACEBOOK_PAGE_ID");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/examplestudio");
		}
	}

	private void OpenTwitter()
	{
		if (SysCommon.IsPackageAppPresent("com.twitter.android"))
		{
			Application.OpenURL("twitter://user?screen_name=ExampleStudio");
		}
		else
		{
			Application.OpenURL("https://mobile.twitter.com/ExampleStudio");
		}
	}

	private void CheckBtn()
	{
		// The firefly button shows once the profile's entry [0][6] is COMPLETED or
		// FireflyManager.isFireflyAvailable is true, and is hidden otherwise. RefreshGUI runs this
		// check again.
		if (NonScriptableSingleton<PlayerProfile>.instance[0][6].levelState == LevelState.COMPLETED || FireflyManager.isFireflyAvailable)
		{
			this.fireflyButton.SetActive(true);
		}
		else
		{
			this.fireflyButton.SetActive(false);
		}
	}
}
