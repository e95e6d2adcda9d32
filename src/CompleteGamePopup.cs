/*
 * Shows the popup for finishing the game. BuildGUI sets the title for the current world and a
 * fixed message, plays a sound, reports the game-completed achievement and removes the share
 * buttons. Closing calls CSCompleteWorld.MoveToWorld(-1f), and OnOK only asks PopupManager to hide
 * the popup.
 */
using System;
using UnityEngine;

public class CompleteGamePopup : PopupBase
{
	public TextMesh titleText;

	public TextMesh messageText2;

	public TextMesh shareLabel;

	public override void BuildGUI()
	{
		// The world key is zero-based, so a key of 2 looks up the text "World3Name".
		titleText.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		messageText2.text = LocaleManager.GetText("CompleteWorld3");
		SoundManager.PlaySound("PopUp", false);
		SingleScript<AchManager>.instance.AchievementDone("AchGameCompleted");
		var allChildrenList = transform.GetAllChildrenList();
		// Find returns the first child whose name contains the word, and the share children are
		// destroyed every time the popup is built.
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
