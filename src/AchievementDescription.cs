/// <summary>
/// An achievement's id and how far it has come.
/// </summary>
public class AchievementDescription
{
    public string name;
    public bool isDone;
    public int required;
    public int progress;
}
