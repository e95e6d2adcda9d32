/// <summary>
/// Six worlds of twenty-five levels each, 150 levels in all.
/// </summary>
public static class GameConstants
{
    public const int WORLDS_COUNT = 6;
    public const int LEVELS_COUNT_ON_WORLD = 25;
}
