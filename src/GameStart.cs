using UnityEngine;

/// <summary>
/// The first scene's start: sets the app up, asks the store for its products once, stays for the
/// whole run to pass scene loads, pause and quit on to the managers, and loads the opening scene.
/// </summary>
public class GameStart : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SysCommon.Sutup();
        if (SaveManager.GetQualSaveState())
            Platform.hardwareLevel = SaveManager.GetQuality();
        AnalyticsManager.SetUp();
        NotificationManager.SetUp();
        PurchaseManager.LoadProducts();
        SceneLoader.LoadScene(SceneType.OPENING);
    }

    void OnLevelWasLoaded(int level)
    {
        AnalyticsManager.OnLevelLoaded(level);
    }

    void OnApplicationPause(bool pause)
    {
        SaveManager.OnPause(pause);
        AnalyticsManager.OnPause(pause);
        NotificationManager.OnPause(pause);
    }

    void OnApplicationQuit()
    {
        SaveManager.Terminate();
        AnalyticsManager.Terminate();
    }
}
