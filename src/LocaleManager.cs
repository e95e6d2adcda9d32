/*
 * Gives localized strings and keeps the chosen language code in SaveManager. CurLang picks the
 * language on first use: the system's on the very first start, after which that start is marked
 * done, otherwise the saved code, or English when none is saved. SetLocale loads that language's
 * table and saves its code. GetText looks in the current table, then in the English table, which
 * is loaded only when a lookup first falls through, and lastly returns the key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text per language, read from Resources/Locale/&lt;code&gt;.txt as key=value lines. A
/// key missing from the current language is taken from English.
/// </summary>
public static class LocaleManager
{
    const string DEFAULT_LANG = "en";

    static string _curLang;
    static Dictionary<string, string> _texts;
    static Dictionary<string, string> _defaultTexts;

    /// <summary>
    /// The saved language; on the first start, the system's.
    /// </summary>
    public static string CurLang {
        get {
            if (_curLang == null)
            {
                if (SaveManager.NeedSetSystemlanguage())
                {
                    SaveManager.AlreadySystemLanguageSet();
                    SetLocale(SystemLanguageCode());
                }
                else
                    SetLocale(SaveManager.GetLanguage() == "" ? DEFAULT_LANG : SaveManager.GetLanguage());
            }
            return _curLang;
        }
    }

    public static string GetText(string key)
    {
        // Reading CurLang loads _texts on first use, so the table exists before ContainsKey. When
        // the language is English, _texts is passed over for _defaultTexts.
        if (CurLang != DEFAULT_LANG && _texts.ContainsKey(key))
            return _texts[key];
        if (_defaultTexts == null)
            _defaultTexts = Load(DEFAULT_LANG);
        // A key found in no table comes back unchanged, so GetText("menu_title") gives
        // "menu_title" when no table has it.
        return _defaultTexts.ContainsKey(key) ? _defaultTexts[key] : key;
    }

    public static void SetLocale(string code)
    {
        _curLang = code;
        _texts = Load(code);
        SaveManager.SaveLanguage(code);
    }

    static Dictionary<string, string> Load(string code)
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        TextAsset asset = Resources.Load("Locale/" + code) as TextAsset;
        if (asset == null)
            return texts;
        foreach (string line in asset.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            // Lines without '=' or starting with '=' are skipped. "title = Hi\r" gives the key
            // "title" and the value " Hi", and a later line with the same key replaces an earlier
            // one. A literal backslash-n becomes a newline.
            if (eq > 0)
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
        return texts;
    }

    static string SystemLanguageCode()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French: return "fr";
            case SystemLanguage.German: return "de";
            case SystemLanguage.Russian: return "ru";
            case SystemLanguage.Italian: return "it";
            case SystemLanguage.Spanish: return "es";
            case SystemLanguage.Korean: return "ko";
            case SystemLanguage.Japanese: return "jp";
            case SystemLanguage.Portuguese: return "pt";
            // Any other system language falls back to English.
            default: return DEFAULT_LANG;
        }
    }
}
