/*
 * Lets the player choose the game language. BuildGUI labels the buttons, caches their CheckButton
 * components and the current locale, and CheckBox highlights the button that matches
 * LocaleManager.CurLang. Each OnLanguage handler sets a locale code and then runs CheckBox again.
 * CloseGUI logs an analytics event only if the language differs from the one cached when the popup
 * opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguagePopup : PopupBase
{
	public GameObject[] LanguageButtons;

	private string _cashedLang;

	private CheckButton[] _buttons;

	public override void BuildGUI()
	{
		// Slot 8 is removed and gets no label; slots 9 and 10 hold the two Portuguese variants.
		UnityEngine.Object.Destroy(LanguageButtons[8]);
		LanguageButtons[0].GetComponentInChildren<TextMesh>().text = "English";
		LanguageButtons[1].GetComponentInChildren<TextMesh>().text = "Français";
		LanguageButtons[2].GetComponentInChildren<TextMesh>().text = "Deutsch";
		LanguageButtons[3].GetComponentInChildren<TextMesh>().text = "Русский";
		LanguageButtons[4].GetComponentInChildren<TextMesh>().text = "Italiano";
		LanguageButtons[5].GetComponentInChildren<TextMesh>().text = "Español";
		LanguageButtons[6].GetComponentInChildren<TextMesh>().text = "한국어";
		LanguageButtons[7].GetComponentInChildren<TextMesh>().text = "日本語";
		LanguageButtons[9].GetComponentInChildren<TextMesh>().text = "Português";
		LanguageButtons[10].GetComponentInChildren<TextMesh>().text = "Português\nbrasileiro";
		// _buttons mirrors LanguageButtons by index and gets no component where a slot has no
		// object.
		this._buttons = new CheckButton[this.LanguageButtons.Length];
		for (int i = 0; i < this._buttons.Length; i++)
		{
			if (this.LanguageButtons[i])
			{
				this._buttons[i] = this.LanguageButtons[i].GetComponent<CheckButton>();
			}
		}
		// This value is cached for comparison in CloseGUI, so switching to another language and
		// back again logs nothing.
		this._cashedLang = LocaleManager.CurLang;
		this.CheckBox();
	}

	protected override void CloseGUI()
	{
		if (this._cashedLang != LocaleManager.CurLang)
		{
			Dictionary<string, string> analyticsArgs = new Dictionary<string, string>();
			analyticsArgs.Add("SET_TO:", LocaleManager.CurLang);
			AnalyticsManager.LogEventWithArgs("Change language", analyticsArgs, false);
		}
	}

	private void CheckBox()
	{
		// Every button is cleared first, so only the one chosen below stays active.
		for (int i = 0; i < this._buttons.Length; i++)
		{
			if (this._buttons[i])
			{
				this._buttons[i].Deactivate();
			}
		}
		string curLang = LocaleManager.CurLang;
		// Codes map to slots: jp goes to 7 and ko to 6, the others are handled by the nested
		// switch, and any unknown code, such as "zh", selects English in slot 0.
		switch (curLang)
		{
			case "jp":
				this._buttons[7].Activate();
				break;
			case "ko":
				this._buttons[6].Activate();
				break;
			default:
				switch (curLang)
				{
					case "en":
						this._buttons[0].Activate();
						break;
					case "fr":
						this._buttons[1].Activate();
						break;
					case "de":
						this._buttons[2].Activate();
						break;
					case "ru":
						this._buttons[3].Activate();
						break;
					case "it":
						this._buttons[4].Activate();
						break;
					case "es":
						this._buttons[5].Activate();
						break;
					case "pt":
						this._buttons[9].Activate();
						break;
					case "pt-BR":
						this._buttons[10].Activate();
						break;
					default:
						this._buttons[0].Activate();
						break;
				}
				break;
		}
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}

	private void OnLanguage1()
	{
		LocaleManager.SetLocale("en");
		this.CheckBox();
	}

	private void OnLanguage2()
	{
		LocaleManager.SetLocale("fr");
		this.CheckBox();
	}

	private void OnLanguage3()
	{
		LocaleManager.SetLocale("de");
		this.CheckBox();
	}

	private void OnLanguage4()
	{
		LocaleManager.SetLocale("ru");
		this.CheckBox();
	}

	private void OnLanguage5()
	{
		LocaleManager.SetLocale("it");
		this.CheckBox();
	}

	private void OnLanguage6()
	{
		LocaleManager.SetLocale("es");
		this.CheckBox();
	}

	private void OnLanguage7()
	{
		LocaleManager.SetLocale("ko");
		this.CheckBox();
	}

	private void OnLanguage8()
	{
		LocaleManager.SetLocale("jp");
		this.CheckBox();
	}

	/// <summary>
	/// Handler numbers are the slot index plus one, so OnLanguage10 and OnLanguage11 serve slots 9
	/// and 10.
	/// </summary>
	private void OnLanguage10()
	{
		LocaleManager.SetLocale("pt");
		this.CheckBox();
	}

	private void OnLanguage11()
	{
		LocaleManager.SetLocale("pt-BR");
		this.CheckBox();
	}
}
