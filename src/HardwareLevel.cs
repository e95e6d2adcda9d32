/// <summary>
/// Saved as an int and used as an index into QualityHelper.presets: LEVEL_0 is the lowest.
/// </summary>
public enum HardwareLevel
{
    LEVEL_0,
    LEVEL_1,
    LEVEL_2
}
