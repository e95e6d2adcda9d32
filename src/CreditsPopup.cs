/*
 * Shows the credits with the version text and hides the scene's cameras while the popup is open.
 * Outside the opening scene, BuildGUI caches the two CameraController cameras so that CloseGUI can
 * turn the same objects back on. In the opening scene only the cutscene camera is toggled.
 */
using System;
using UnityEngine;

public class CreditsPopup : PopupBase
{
	public TextMesh ver;

	private Camera _mainCamera;

	private Camera _labelCamera;

	public override void BuildGUI()
	{
		if (Application.loadedLevelName != "CSOpening")
		{
			this._mainCamera = SingleScript<CameraController>.instance.GetComponent<Camera>();
			this._labelCamera = SingleScript<CameraController>.instance.transform.Find("Camera").gameObject.GetComponent<Camera>();
			this._mainCamera.gameObject.SetActive(false);
			this._labelCamera.gameObject.SetActive(false);
		}
		else
		{
			SingleScript<CSOpenCutscene>.instance.cam.SetActive(false);
		}
		AnalyticsManager.LogEventSimple("Go to credits", false);
		this.ver.text = "Version " + GlobalConfig.VERSION;
	}

	protected override void CloseGUI()
	{
		if (Application.loadedLevelName != "CSOpening")
		{
			this._mainCamera.gameObject.SetActive(true);
			this._labelCamera.gameObject.SetActive(true);
		}
		else
		{
			SingleScript<CSOpenCutscene>.instance.cam.SetActive(true);
		}
		// Input is re-enabled only when an InputManager exists in the scene.
		if (!SingleScript<InputManager>.isNull)
		{
			SingleScript<InputManager>.instance.SetEnable(true, new InputListener[0]);
		}
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
