using System;

/// <summary>
/// Gives what a done purchase bought.
/// </summary>
public static class PurchaseProcessor
{
    public static event Action UpdateEnergy_Event;

    /// <summary>
    /// Unlock1 unlocks the paid worlds; an energy pack counts as bought amount more times, which
    /// FireflyManager turns into energy.
    /// </summary>
    public static void Process(string id, int amount)
    {
        if (id == "Unlock1")
        {
            SaveManager.SaveUnlockStatus();
            return;
        }
        SaveManager.SaveBoughtFlies(id, SaveManager.GetBoughtFlies(id) + amount);
        if (UpdateEnergy_Event != null)
            UpdateEnergy_Event();
    }
}
