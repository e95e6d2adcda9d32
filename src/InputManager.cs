using System;
using UnityEngine;

public class InputManager : SingleScript<InputManager>
{
    public event Action<iPhoneTouch> TouchMoved_Event;
    public event Action<iPhoneTouch> TouchEnded_Event;

    public bool hasMoved { get { throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game"); } }
    public bool guiMoved { get { throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game"); } }

    /// <summary>
    /// Turns input on or off; the listeners passed keep getting touches when it is off.
    /// </summary>
    public void SetEnable(bool enable, params InputListener[] exceptions)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }
}
