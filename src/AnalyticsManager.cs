/*
 * Sends game analytics events through the _nf object and drops every log or end call while
 * Application.internetReachability reports no network. Configure opens a session, either at
 * start-up or on a later level load if there was no network earlier. A session is also reopened on
 * each resume. Each opening starts the timed "LaunchGame" event, and pause and Terminate end that
 * event before closing the session. Timed events begun by one method, such as level start or
 * tutorial stage, are closed by a partner method that must pass the same event name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticsManager
{
    private static NerdFlurry _nf = new NerdFlurry();

    /// <summary>
    /// Set only when Configure found a network and opened a session; OnLevelLoaded checks it to
    /// keep retrying until that happens.
    /// </summary>
    private static bool _isConfigured = false;

    public static void SetUp()
    {
        Configure();
    }

    public static void Terminate()
    {
        EndEventSimple("LaunchGame");
        _nf.EndSession();
    }

    /// <summary>
    /// Pausing ends the timed "LaunchGame" event before the session. Resuming opens a session and
    /// restarts that event. The resume path calls StartSession with no reachability check and
    /// leaves _isConfigured as it is, while the "LaunchGame" log after it is still skipped when
    /// offline.
    /// </summary>
    public static void OnPause(bool pause)
    {
        if (pause == true)
        {
            EndEventSimple("LaunchGame");
            _nf.EndSession();
        }
        else
        {
            _nf.StartSession(GlobalConfig.FLURRY_API_KEY_ANDROID);
            LogEventSimple("LaunchGame", timed : true);
        }
    }
    
    /// <summary>
    /// The level number is not read; each level load only gives Configure another try while
    /// _isConfigured is false.
    /// </summary>
    public static void OnLevelLoaded(int level)
    {
        if (!_isConfigured)
        {
            Configure();
        }
    }

    private static void Configure()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _nf.StartSession(GlobalConfig.FLURRY_API_KEY_ANDROID);
            _isConfigured = true;
            LogEventSimple("LaunchGame", timed: true);
        }
    }

    public static void LogEventSimple(string eventType, bool timed = false)
    {
        _logSimpleImpl(eventType, timed);
    }

    public static void LogEventWithArgs(string eventType, Dictionary<string, string> args, bool timed = false)
    {
        _logWithArgsImpl(eventType, args, timed);
    }

    /// <summary>
    /// The event name comes from the launch count, so EndLevelStart must receive the same times
    /// value to end this timed event: times 2 starts and ends "Launch level 2nd time".
    /// </summary>
    public static void LogLevelStart(string levelName, int times)
    {
        var args = new Dictionary<string, string>() {{"Level", levelName}};
        _logWithArgsImpl(_getName(times), args, timed: true);
    }

    public static void EndLevelStart(int times)
    {
        _endSimpleImpl(_getName(times));
    }

    /// <summary>
    /// Only 1 and 2 get their own names; 0, negative counts and anything above 2 all map to the
    /// "3+" name.
    /// </summary>
    private static string _getName(int times)
    {
        if (times == 1)
        {
            return "Launch level 1st time";
        }
        else if (times == 2)
        {
            return "Launch level 2nd time";
        }
        else
        {
            return "Launch level 3+ time";
        }
    }

    public static void LogLevelFinish(string levelName, int stars)
    {
        var args = new Dictionary<string, string>() {{"Level", levelName}, {"Stars", stars.ToString()}};
        _logWithArgsImpl("Level finish", args);
    }

    public static void LogStartTutorialStage(string stage)
    {
        var args = new Dictionary<string, string>() {{"Tutorial", stage}};
        _logWithArgsImpl("Tutorial stage", args, timed: true);
    }

    public static void LogFinishTutorialStage(string stage)
    {
        var args = new Dictionary<string, string>() {{"Tutorial", stage}};
        // Ends the timed "Tutorial stage" event opened by LogStartTutorialStage, passing the same
        // stage again as a parameter.
        _endWithArgsImpl("Tutorial stage", args);
    }

    public static void EndEventSimple(string eventType)
    {
        _endSimpleImpl(eventType);
    }

    public static void EndEventWithArgs(string eventType, Dictionary<string, string> args)
    {
        _endWithArgsImpl(eventType, args);
    }

    public static void LogButtonPressed(string buttonName)
    {
        // The event name is built from the button name, so "Play" is logged as "Play button
        // pressed".
        _logSimpleImpl(buttonName + " button pressed");
    }

    public static void LogPurchaseTrying(string purchaseID, string buyFrom)
    {
        var args = new Dictionary<string, string>() {{"PurchaseID", purchaseID}};
        _logWithArgsImpl("Try to purchase item from", args);
        
    }

    public static void LogPurchaseSuccessful(string id)
    {
        _logSimpleImpl(id + " Successful");
    }

    public static void LogPurchaseCancelled(string note)
    {
        var args = new Dictionary<string, string>() {{"Note", note}};
        _logWithArgsImpl("Item purchase Cancelled", args);
    }

    public static void LogPurchaseFailed(string error)
    {
        var args = new Dictionary<string, string>() {{"Error", error}};
        _logWithArgsImpl("Item purchase Failed", args);
    }

    public static void MissionCompteleEvent(int missionID, int stars)
    {
        var args = new Dictionary<string, string>() {{"MissionID", missionID.ToString()}, {"Stars", stars.ToString()}};
        _logWithArgsImpl("Mission completed", args);
    }

    public static void LogFacebook(string action)
    {
        // The parameter key includes a trailing colon, and the Twitter event uses the same key.
        var args = new Dictionary<string, string>() {{"ACTION:", action}};
        _logWithArgsImpl("Facebook", args);
    }

    public static void LogTwitter(string action)
    {
        var args = new Dictionary<string, string>() {{"ACTION:", action}};
        _logWithArgsImpl("Twitter", args);
    }

    /// <summary>
    /// All four private helpers check reachability on every call, so an event raised while offline
    /// is never passed to _nf at all.
    /// </summary>
    private static void _logSimpleImpl(string eventType, bool timed = false)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _nf.LogEvent(eventType, timed);
        }
    }

    private static void _logWithArgsImpl(string eventType, Dictionary<string, string> args, bool timed = false)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _nf.LogEvent(eventType, args, timed);
        }
    }

    private static void _endSimpleImpl(string eventType)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _nf.EndTimedEvent(eventType);
        }
    }

    private static void _endWithArgsImpl(string eventType, Dictionary<string, string> args)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _nf.EndTimedEvent(eventType, args);
        }
    }
}
