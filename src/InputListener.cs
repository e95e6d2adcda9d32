using UnityEngine;

/// <summary>
/// An object that InputManager tells of the touches that begin on it.
/// </summary>
public class InputListener : CustomBehaviour
{
    protected virtual void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) { }
}
