using System;

public class ScoreManager : NonScriptableSingleton<ScoreManager>
{
    public void ResetScore()
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }
}
