using System;

public class RateManager : NonScriptableSingleton<RateManager>
{
    public void IncreaseTransitionCounter()
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }
}
