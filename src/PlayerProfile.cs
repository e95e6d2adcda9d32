using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress over the worlds and their levels.
/// </summary>
public class PlayerProfile : NonScriptableSingleton<PlayerProfile>
{
    public const int WORLD_COUNT = GameConstants.WORLDS_COUNT;

    public static KeyValuePair<int, int> currentLevel { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }
    public static bool isCurrentWorldFull { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }
    public static bool isCurrentWorldCompleted { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }
    public static int lastAvailWorld { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }
    public static LevelStates[] completedLevelsForCurrentWorld { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }

    public LevelStates[] this[int world] { get { throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups"); } }

    public void SetCurrentLevel(int world, int level)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static bool IsWorldFull(int world)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static bool IsWorldAvailable(int world)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static LevelStates[] GetCompletedLevelsForWorld(int world)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static int GetScoreForLevel(int world, int level)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }

    public static void HarvestFly(int world, int level)
    {
        throw new NotImplementedException("Player profile, saves, languages, sound and the settings, language, credits, highscores and exit popups");
    }
}
