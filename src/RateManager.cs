/// <summary>
/// Counts the player's returns from a level to the menu, kept through SaveManager.
/// </summary>
public class RateManager : NonScriptableSingleton<RateManager>
{
    public void IncreaseTransitionCounter()
    {
        SaveManager.SaveTransitionCount(SaveManager.GetTransitionCount() + 1);
    }
}
