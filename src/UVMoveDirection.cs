/// <summary>
/// Four plain directions, up, down, left and right, as enum values.
/// </summary>
public enum UVMoveDirection
{
    UP,
    DOWN,
    LEFT,
    RIGHT
}
