using System;
using UnityEngine;

public class AchManager : SingleScript<AchManager>
{
    public AchievementDescription[] allAchievments { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }
    public AchievementDescription[] doneAchievements { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }

    public bool IsAchievementCum(string id)
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }

    public void AchievementDone(string id)
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }

    public void UpdateAchievement(string id, string objectId = null)
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }

    public void ResetAchievments()
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }
}
