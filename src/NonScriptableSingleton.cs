/// <summary>
/// Singleton that is a plain object, not a component: created with new on first access.
/// </summary>
public abstract class NonScriptableSingleton<T> where T : NonScriptableSingleton<T>, new()
{
    private static T _instance;

    public static T instance {
        get {
            if (_instance == null)
                _instance = new T();
            return _instance;
        }
    }
}
