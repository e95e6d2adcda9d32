/// <summary>
/// What the menu does on entry after a world is completed; NONE is the default.
/// </summary>
public enum OpenWorld
{
    NONE,
    MOVE_N_OPEN,
    JUST_MOVE
}
