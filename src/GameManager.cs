using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a level: loads the level named by PlayerProfile.currentLevel from its prefab, saves its
/// result, halts and resumes it, and leaves it for another scene.
/// </summary>
public class GameManager : SingleScript<GameManager>
{
    private const float FADE_TIME = 0.5f;

    public event Action LevelComplete_Event;

    private bool _isUnloading;
    private int _launchAmount;
    private float _startTime;

    public bool isUnloading { get { return _isUnloading; } }

    /// <summary>
    /// The scene's holder objects (LevelDummyHolder, GameGUI, ...) must be in the scene already:
    /// the level objects look them up while they are built.
    /// </summary>
    private void Awake()
    {
        InitialiseInstance();
        KeyValuePair<int, int> level = PlayerProfile.currentLevel;
        StarsManager.Clear();
        Instantiate(Resources.Load("Prefabs/Levels/" + ValuesConverter.LevelName(level)));
        _startTime = Time.time;

        // The launch count names the timed analytics event, which OnComplete or OnFinish closes.
        _launchAmount = SaveManager.GetLevelLaunchAmount(level) + 1;
        SaveManager.SaveLevelLaunchAmount(level, _launchAmount);
        AnalyticsManager.LogLevelStart(ValuesConverter.LevelName(level), _launchAmount);
        SoundManager.PlayMusic("Embient", false, true);
    }

    /// <summary>
    /// The level is won: its stars and time are saved and the next level opens. A win that fills
    /// its world has the menu run the world's completion; the last level of a full world played
    /// again has the menu move on to the next world.
    /// </summary>
    public void OnComplete()
    {
        int stars = StarsManager.StarsCount;
        bool wasFull = PlayerProfile.isCurrentWorldFull;
        NonScriptableSingleton<PlayerProfile>.instance.SaveLevelResult(stars, Time.time - _startTime);
        if (!wasFull && PlayerProfile.isCurrentWorldFull)
            CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
        else if (PlayerProfile.currentLevel.Value == GameConstants.LEVELS_COUNT_ON_WORLD - 1)
            CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
        AnalyticsManager.EndLevelStart(_launchAmount);
        AnalyticsManager.LogLevelFinish(ValuesConverter.LevelName(PlayerProfile.currentLevel), stars);
        if (LevelComplete_Event != null) LevelComplete_Event();
        foreach (LevelObject levelObject in FindObjectsOfType(typeof(LevelObject)))
            levelObject.OnLevelCompleteCallback();
    }

    public void OnPause()
    {
        Time.timeScale = 0f;
    }

    public void OnResume()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The level is left unfinished.
    /// </summary>
    public void OnFinish()
    {
        AnalyticsManager.EndLevelStart(_launchAmount);
    }

    /// <summary>
    /// Loads the scene once the popups have faded; LEVEL plays the level again.
    /// </summary>
    public void UnloadWithFade(SceneType sceneType)
    {
        _isUnloading = true;
        StartCoroutine(Unload(sceneType));
    }

    private IEnumerator Unload(SceneType sceneType)
    {
        yield return new WaitForSeconds(FADE_TIME);
        SceneLoader.LoadScene(sceneType);
    }
}
