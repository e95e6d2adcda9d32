/// <summary>
/// Two separate audio channels: sound effects and music, set apart.
/// </summary>
public enum SoundType
{
    SOUNDS,
    MUSIC
}
