/// <summary>
/// A per-object achievement step, reported once per object.
/// </summary>
public class Achievement
{
    private string _achId;
    private string _objectId;

    public Achievement(string achId, string objectId)
    {
        _achId = achId;
        _objectId = objectId;
    }

    public void ReportToAchievementManager()
    {
        SingleScript<AchManager>.instance.UpdateAchievement(_achId, _objectId);
    }
}
