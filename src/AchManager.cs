using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The achievements listed in Resources/Achievements.txt as id=required lines, their progress kept
/// through SaveManager. One that needs more than one step is counted; the others are done at once.
/// </summary>
public class AchManager : SingleScript<AchManager>
{
    AchievementDescription[] _achievements;

    public AchievementDescription[] allAchievments { get { return _achievements; } }

    public AchievementDescription[] doneAchievements { get { return _achievements.Where(a => a.isDone).ToArray(); } }

    void Awake()
    {
        InitialiseInstance();
        TextAsset data = Resources.Load("Achievements") as TextAsset;
        _achievements = data.text.Split('\n').Where(l => l.Contains('=')).Select(l => {
            string[] pair = l.TrimEnd('\r').Split('=');
            AchievementDescription a = new AchievementDescription { name = pair[0], required = int.Parse(pair[1]) };
            a.progress = SaveManager.GetAchProgress(a.name);
            a.isDone = a.progress >= a.required;
            return a;
        }).ToArray();
    }

    public bool IsAchievementCum(string id)
    {
        return Get(id).required > 1;
    }

    public void AchievementDone(string id)
    {
        Advance(Get(id), Get(id).required);
    }

    /// <summary>
    /// A counted achievement goes one step further, any other is done. With objectId, the step is
    /// taken once per object over every play.
    /// </summary>
    public void UpdateAchievement(string id, string objectId = null)
    {
        if (objectId != null)
        {
            if (SaveManager.GetAchObjectState(id + objectId))
                return;
            SaveManager.SaveAchObjectState(id + objectId);
        }
        Advance(Get(id), IsAchievementCum(id) ? 1 : Get(id).required);
    }

    public void ResetAchievments()
    {
        foreach (AchievementDescription a in _achievements)
        {
            a.progress = 0;
            a.isDone = false;
            SaveManager.SaveAchProgress(0, a.name);
        }
    }

    AchievementDescription Get(string id)
    {
        return _achievements.First(a => a.name == id);
    }

    /// <summary>
    /// Saves the new progress and, while signed in, reports it to Google Play.
    /// </summary>
    void Advance(AchievementDescription a, int steps)
    {
        if (a.isDone)
            return;
        a.progress = Math.Min(a.progress + steps, a.required);
        a.isDone = a.progress == a.required;
        SaveManager.SaveAchProgress(a.progress, a.name);
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            return;
        if (IsAchievementCum(a.name))
            SA_Singleton<GooglePlayManager>.instance.IncrementAchievement(a.name, steps);
        else
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(a.name);
    }
}
