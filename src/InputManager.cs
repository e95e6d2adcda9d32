using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the first touch and the back key each frame. A touch is cast through the cameras: a
/// GolButton it begins on is pressed and released or freed when it ends, an InputListener it
/// begins on is told (not while a popup is up). A touch that goes farther than MOVE_DISTANCE is a
/// drag, not a tap.
/// </summary>
public class InputManager : SingleScript<InputManager>
{
    const float MOVE_DISTANCE = 10f;

    public event Action<iPhoneTouch> TouchMoved_Event;
    public event Action<iPhoneTouch> TouchEnded_Event;

    bool _enabled = true;
    InputListener[] _exceptions = new InputListener[0];
    GolButton _pressed;
    Vector2 _beganPosition;
    bool _hasMoved;
    bool _guiMoved;

    public bool hasMoved { get { return _hasMoved; } }

    /// <summary>
    /// The touch that began on a button has been dragged, as a list scroll is.
    /// </summary>
    public bool guiMoved { get { return _guiMoved; } }

    void Awake()
    {
        InitialiseInstance();
    }

    /// <summary>
    /// Turns the listeners and the back key on or off; the listeners passed keep getting touches
    /// when it is off. Buttons always take touches, so a button shown meanwhile (the level's skip,
    /// a popup's) still works.
    /// </summary>
    public void SetEnable(bool enable, params InputListener[] exceptions)
    {
        _enabled = enable;
        _exceptions = exceptions;
    }

    void Update()
    {
        if (_enabled && Input.GetKeyDown(KeyCode.Escape))
            OnBackKey();

        if (Input.touchCount == 0)
            return;
        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
            TouchBegan(touch);
        else if (touch.phase == TouchPhase.Moved)
            TouchMoved(touch);
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            TouchEnded(touch);
    }

    void TouchBegan(Touch touch)
    {
        _beganPosition = touch.position;
        _hasMoved = false;
        _guiMoved = false;

        RaycastHit hit;
        if (!Cast(touch.position, out hit))
            return;

        GolButton button = hit.collider.GetComponent<GolButton>();
        if (button != null)
        {
            _pressed = button;
            button.OnTouchDown();
        }

        InputListener listener = hit.collider.GetComponent<InputListener>();
        if (listener != null && (_enabled || _exceptions.Contains(listener)) && !NonScriptableSingleton<PopupManager>.instance.isPopup)
            listener.TouchBegan(touch, hit);
    }

    void TouchMoved(Touch touch)
    {
        if (Vector2.Distance(touch.position, _beganPosition) > MOVE_DISTANCE)
        {
            _hasMoved = true;
            _guiMoved = _pressed != null;
        }
        if (TouchMoved_Event != null)
            TouchMoved_Event(touch);
    }

    /// <summary>
    /// The pressed button is released when the touch ends over it, freed otherwise.
    /// </summary>
    void TouchEnded(Touch touch)
    {
        if (_pressed != null)
        {
            GolButton button = _pressed;
            _pressed = null;
            RaycastHit hit;
            if (touch.phase == TouchPhase.Ended && Cast(touch.position, out hit) && hit.collider.GetComponent<GolButton>() == button)
                button.OnTouchUp();
            else
                button.OnFree();
        }
        if (TouchEnded_Event != null)
            TouchEnded_Event(touch);
    }

    /// <summary>
    /// The back key opens the exit popup over the main menu, and is the back button of any other
    /// popup, or of the menu's GUI when no popup is up.
    /// </summary>
    void OnBackKey()
    {
        PopupManager popups = NonScriptableSingleton<PopupManager>.instance;
        if (popups.currentPopup is MainMenuPopup)
            popups.ShowPopup(PopupTypes.EXIT);
        else if (popups.isPopup)
            popups.currentPopup.SendMessage("OnBack", SendMessageOptions.DontRequireReceiver);
        else if (!SingleScript<MenuGUI>.isNull && SingleScript<MenuGUI>.instance.isShowing)
            SingleScript<MenuGUI>.instance.SendMessage("OnBack", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Casts through every camera, the one drawn on top first, as the popups' camera lies over the
    /// world's.
    /// </summary>
    static bool Cast(Vector2 screenPosition, out RaycastHit hit)
    {
        hit = new RaycastHit();
        foreach (Camera camera in FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderByDescending(c => c.depth))
            if (Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit))
                return true;
        return false;
    }
}
