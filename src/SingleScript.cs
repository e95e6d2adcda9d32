/*
 * Gives subclass T a static instance that is looked up in the scene on first read when none is
 * registered. InitialiseInstance registers this component unless a different one already holds the
 * slot, in which case it returns false. Quitting the application clears the slot.
 */
using UnityEngine;

public abstract class SingleScript<T> : CustomBehaviour where T : SingleScript<T>{
	private static T _instance;
 
	public static T instance {
		get {
			if (_instance == null)
				_instance = FindObjectOfType(typeof(T)) as T;
			return _instance;
		}
	}

    public static bool isNull {
        get { return _instance == null; } 
    }

	protected bool InitialiseInstance() {
		if (_instance == null || _instance == this) {
			_instance = this as T;
            return true;
        }

        return false;
	}

    protected virtual void OnApplicationQuit(){
        _instance = null;
    }
}
