using System.Collections.Generic;

/// <summary>
/// The player's energy: what was harvested in levels and bought in packs, less what was spent.
/// </summary>
public class FireflyManager : NonScriptableSingleton<FireflyManager>
{
    static readonly Dictionary<string, int> PACK_ENERGY = new Dictionary<string, int> {
        {"FFEnergyPack1", 10}, {"FFEnergyPack2", 25}, {"FFEnergyPack3", 60}, {"FFEnergyPack4", 150}
    };

    /// <summary>
    /// The firefly of the level being played, if it has one.
    /// </summary>
    public static Firefly firefly;

    public static bool isFireflyAvailable { get { return SaveManager.IsFireflyAvailable(); } }

    public int energy {
        get {
            int total = SaveManager.GetHarvestedEnergy() - SaveManager.GetWastedEnergy();
            foreach (KeyValuePair<string, int> pack in PACK_ENERGY)
                total += SaveManager.GetBoughtFlies(pack.Key) * pack.Value;
            return total;
        }
    }
}
