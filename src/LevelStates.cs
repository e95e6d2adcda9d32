/// <summary>
/// The saved progress of one level.
/// </summary>
public class LevelStates
{
    public LevelState levelState;
    public int gotStars;
    public bool flyHarvested;
}
