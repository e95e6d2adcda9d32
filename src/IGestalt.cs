/// <summary>
/// Marks a composite object whose top-level children carry their own halos.
/// </summary>
public interface IGestalt
{
}
