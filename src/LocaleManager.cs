using System;
using UnityEngine;

public static class LocaleManager
{
    public static string CurLang { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }

    public static string GetText(string key)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void SetLocale(string code)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }
}
