using System;

public class FireflyManager : NonScriptableSingleton<FireflyManager>
{
    public static Firefly firefly;

    public static bool isFireflyAvailable { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }

    public int energy { get { throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup"); } }
}
