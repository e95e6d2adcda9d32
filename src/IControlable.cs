/// <summary>
/// Owner of a beam: the object that emits or re-emits it.
/// </summary>
public interface IControlable
{
}
