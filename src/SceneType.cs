/// <summary>
/// The kinds of scene: none, menu, level, or the opening.
/// </summary>
public enum SceneType
{
    NONE,
    MENU,
    LEVEL,
    OPENING
}
