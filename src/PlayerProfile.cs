using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's progress over the worlds and their levels, read from and saved through
/// SaveManager. Levels open one after another: the first level of the first world is open on a new
/// profile, completing a level opens the next, the last level of a world opens the next world's
/// first. A world is full once every level in it is completed.
/// </summary>
public class PlayerProfile : NonScriptableSingleton<PlayerProfile>
{
    public const int WORLD_COUNT = GameConstants.WORLDS_COUNT;

    /// <summary>
    /// Worlds from this index on stay locked until the unlock is bought.
    /// </summary>
    public const int FREE_WORLDS_COUNT = 2;

    static KeyValuePair<int, int> _currentLevel;

    /// <summary>
    /// Key is the world, Value the level in it, both from 0.
    /// </summary>
    public static KeyValuePair<int, int> currentLevel { get { return _currentLevel; } }

    public static bool isCurrentWorldFull { get { return IsWorldFull(_currentLevel.Key); } }

    /// <summary>
    /// A world is completed when it is full: levels are completed in order.
    /// </summary>
    public static bool isCurrentWorldCompleted { get { return IsWorldFull(_currentLevel.Key); } }

    /// <summary>
    /// The last world whose first level is open.
    /// </summary>
    public static int lastAvailWorld {
        get {
            int world = 0;
            while (world + 1 < WORLD_COUNT && instance[world + 1][0].levelState != LevelState.UNAVAILABLE)
                world++;
            return world;
        }
    }

    public static LevelStates[] completedLevelsForCurrentWorld { get { return GetCompletedLevelsForWorld(_currentLevel.Key); } }

    public LevelStates[] this[int world] {
        get {
            LevelStates[] levels = new LevelStates[GameConstants.LEVELS_COUNT_ON_WORLD];
            for (int i = 0; i < levels.Length; i++)
            {
                LevelState state = SaveManager.GetLevelCompleteness(world, i);
                levels[i] = new LevelStates {
                    levelState = world == 0 && i == 0 && state == LevelState.UNAVAILABLE ? LevelState.OPENED : state,
                    gotStars = SaveManager.GetStarsForLevel(world, i),
                    flyHarvested = SaveManager.GetEnergyState(world, i)
                };
            }
            return levels;
        }
    }

    public void SetCurrentLevel(int world, int level)
    {
        _currentLevel = new KeyValuePair<int, int>(world, level);
    }

    /// <summary>
    /// Saves the current level as completed, keeps its best stars with their time, and opens the
    /// level after it.
    /// </summary>
    public void SaveLevelResult(int stars, float time)
    {
        int world = _currentLevel.Key;
        int level = _currentLevel.Value;
        SaveManager.SaveLevelCompleteness(world, level, LevelState.COMPLETED);
        if (stars >= SaveManager.GetStarsForLevel(world, level))
        {
            SaveManager.SaveStarsForLevel(world, level, stars);
            SaveManager.SaveTimeForLevel(world, level, time);
        }
        ScoreManager.instance.ResetScore();

        if (++level == GameConstants.LEVELS_COUNT_ON_WORLD)
        {
            level = 0;
            world++;
        }
        if (world < WORLD_COUNT && SaveManager.GetLevelCompleteness(world, level) == LevelState.UNAVAILABLE)
            SaveManager.SaveLevelCompleteness(world, level, LevelState.OPENED);
    }

    public static bool IsWorldFull(int world)
    {
        return instance[world].All(l => l.levelState == LevelState.COMPLETED);
    }

    /// <summary>
    /// A world can be played when the one before it is full and, past the free worlds, the unlock
    /// has been bought.
    /// </summary>
    public static bool IsWorldAvailable(int world)
    {
        return (world == 0 || IsWorldFull(world - 1)) && (world < FREE_WORLDS_COUNT || SaveManager.GetUnlockStatus());
    }

    public static LevelStates[] GetCompletedLevelsForWorld(int world)
    {
        return instance[world].Where(l => l.levelState == LevelState.COMPLETED).ToArray();
    }

    public static int GetScoreForLevel(int world, int level)
    {
        return ScoreManager.instance.GetScore(world, level);
    }

    public static void HarvestFly(int world, int level)
    {
        SaveManager.SaveEnergyState(world, level);
    }
}
