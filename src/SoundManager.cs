using System;
using UnityEngine;

public static class SoundManager
{
    public static void PlaySound(string name, bool loop = false)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void PlaySound(MonoBehaviour owner, string name, bool loop = false)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void StopSound(MonoBehaviour owner, string name, bool loop = false)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void PlayMusic(string name, bool fadeIn, bool loop)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void StopMusic(string name, bool fade)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }
}
