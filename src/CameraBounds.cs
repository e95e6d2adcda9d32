/// <summary>
/// The area the menu camera may show over a world; left is greater than right on this axis.
/// </summary>
public class CameraBounds
{
    public float left;
    public float right;
    public float top;
    public float bottom;
}
