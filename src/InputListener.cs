using UnityEngine;

/// <summary>
/// An object that InputManager tells of the touches that begin on it.
/// </summary>
public class InputListener : CustomBehaviour
{
    protected virtual void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) { }

    internal void TouchBegan(iPhoneTouch t, RaycastHit hitInfo)
    {
        onTouchBegan(t, hitInfo);
    }
}
