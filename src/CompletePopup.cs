/*
 * Shows the popup for finishing a world. The title comes from the current world's locale entry, a
 * sound plays and both share buttons are removed, and closing calls
 * CSCompleteWorld.MoveToWorld(-1f).
 */
using System;
using UnityEngine;

public class CompletePopup : PopupBase
{
	public TextMesh titleLabel;

	public TextMesh shareLabel;

	public override void BuildGUI()
	{
		// Key is zero-based, so key 0 selects "World1Name".
		titleLabel.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		SoundManager.PlaySound("PopUp", false);
		var allChildrenList = transform.GetAllChildrenList();
		UnityEngine.Object.Destroy(allChildrenList.Find((UnityEngine.Transform ch) => ch.name.Contains("facebook")).gameObject);
		UnityEngine.Object.Destroy(allChildrenList.Find((UnityEngine.Transform ch) => ch.name.Contains("twitter")).gameObject);
	}

	protected override void CloseGUI()
	{
		SingleScript<CSCompleteWorld>.instance.MoveToWorld(-1f);
	}

	public void OnOK()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
