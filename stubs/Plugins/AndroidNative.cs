// Stand-in for the Android native plugin (Google Play sign-in and achievements, local notifications); it does the plain thing only.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plugin's singleton: found in the scene, or made on first access on a new object that is
/// kept across scene loads. instance and Instance are the same object.
/// </summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public static T Instance
    {
        get { return instance; }
    }
}

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

/// <summary>
/// Google Play sign-in: connect() connects at once and raises ActionPlayerConnected.
/// </summary>
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static Action ActionPlayerConnected;
    public static GPConnectionState State = GPConnectionState.STATE_UNCONFIGURED;

    public void connect()
    {
        State = GPConnectionState.STATE_CONNECTED;
        Debug.Log("GooglePlayConnection: connected");
        if (ActionPlayerConnected != null)
        {
            ActionPlayerConnected();
        }
    }
}

public class GP_AchievementResult
{
}

/// <summary>
/// Google Play achievements and leaderboards: the UI calls only count that they were asked for;
/// achievement reports are kept as id to steps and answered with ActionAchievementUpdated.
/// </summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static Action<GP_AchievementResult> ActionAchievementUpdated;

    public int achievementsUIShown;
    public int leaderBoardsUIShown;
    public Dictionary<string, int> reportedSteps = new Dictionary<string, int>();

    public void UnlockAchievement(string achievementId)
    {
        Report(achievementId, 1);
    }

    public void IncrementAchievement(string achievementId, int numsteps)
    {
        Report(achievementId, numsteps);
    }

    private void Report(string achievementId, int steps)
    {
        int had;
        reportedSteps.TryGetValue(achievementId, out had);
        reportedSteps[achievementId] = had + steps;
        Debug.Log("GooglePlayManager: achievement " + achievementId + " +" + steps);
        if (ActionAchievementUpdated != null)
        {
            ActionAchievementUpdated(new GP_AchievementResult());
        }
    }

    public void ShowAchievementsUI()
    {
        achievementsUIShown++;
        Debug.Log("GooglePlayManager: achievements UI asked for");
    }

    public void ShowLeaderBoardsUI()
    {
        leaderBoardsUIShown++;
        Debug.Log("GooglePlayManager: leaderboards UI asked for");
    }
}

/// <summary>
/// Local notifications: keeps the scheduled list; nothing is ever shown.
/// </summary>
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public class Notification
    {
        public int id;
        public string title;
        public string message;
        public int seconds;
    }

    public List<Notification> scheduled = new List<Notification>();

    private int _lastId;

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        Debug.Log("AndroidNotificationManager: all local notifications cancelled");
    }

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Notification n = new Notification();
        n.id = ++_lastId;
        n.title = title;
        n.message = message;
        n.seconds = seconds;
        scheduled.Add(n);
        Debug.Log("AndroidNotificationManager: scheduled #" + n.id + " in " + seconds + " s: " + title + " / " + message);
        return n.id;
    }
}
