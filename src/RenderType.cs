/// <summary>
/// An enum with only one value, OTHER, so nothing can be told apart.
/// </summary>
public enum RenderType
{
    OTHER
}
