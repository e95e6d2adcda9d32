/// <summary>
/// Saved as an int, so a level never saved reads as UNAVAILABLE.
/// </summary>
public enum LevelState
{
    UNAVAILABLE,
    OPENED,
    COMPLETED
}
