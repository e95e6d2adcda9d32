/*
 * Gives each subclass T one component, created on the first read of Instance on a GameObject named
 * "S". Because static fields are separate for each T, each T gets its own object, and
 * DontDestroyOnLoad keeps it across scenes. HasInstance checks without creating one.
 */
using UnityEngine;

public abstract class SSingleton<T> : CustomBehaviour where T : SSingleton<T> {

    private static T _instance;
    private static GameObject _go;

    public static T Instance {
		get {
			// Unity's null check also treats a destroyed component as null, so reading Instance
			// after destruction adds a new one.
			if (_instance == null) {
                if(_go == null){
                    _go = new GameObject("S");
                    DontDestroyOnLoad(_go);
                }

                _instance = _go.AddComponent<T>();
			}
			return _instance;
		}
	}

    public static bool HasInstance {
        get { return _instance != null; }
    }

}
