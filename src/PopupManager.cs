/*
 * Keeps a stack of open popups, newest at index 0, each loaded from Prefabs/Popups/ by its
 * PopupTypes name. Showing a popup disables the ones below it, and hiding one re-enables and
 * refreshes the new top. PopupFirstShownEvent fires true when the first popup opens and false when
 * HidePopup removes the last one. Every scene start closes all popups without fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupManager : NonScriptableSingleton<PopupManager>
{
    public static System.Action<Boolean> PopupFirstShownEvent;
    public static GolButton selectedButton;

    private List<PopupBase> _activePopups = new List<PopupBase>();
    private Boolean _isFaiding = false;

    Vector3 _popupPos = new Vector3(0f, 400f, 0f);
    const Single _stepHeight = 40f;

    public Boolean isPopup { get { return _activePopups.Count > 0; } }
    public PopupBase currentPopup { get { return isPopup ? _activePopups[0] : null; } }
    public Boolean isFaiding { get { return _isFaiding; } set { _isFaiding = value; } }

    public PopupManager()
    {
        SceneLoader.StartScene_Event += SceneLoadHandler;
    }

    public PopupBase ShowPopup(PopupTypes popupType, Boolean withFade = true)
    {
        Vector3 _pos = _popupPos;
        // Each open popup raises the new one by 40, so with two open the new popup spawns at y
        // 480.
        _pos.y += _activePopups.Count * _stepHeight;

        GameObject _ob = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/" + popupType), _pos, Quaternion.identity) as GameObject;
        var p = _ob.GetComponent<PopupBase>();
        p.Open(withFade);

        _activePopups.Insert(0, p);

        if (_activePopups.Count > 1)
        {
            for (Int32 i = 1; i < _activePopups.Count; i++)
                _activePopups[i].DisableStuff();
        }
        else
        {
            //Event
            if (PopupFirstShownEvent != null)
                PopupFirstShownEvent(true);
        }

        return p;
    }
    public PopupBase ShowPopup(PopupTypes popupType, Dictionary<String, String> args, Boolean withFade = true)
    {
        PopupBase _popup = ShowPopup(popupType, withFade);
        // ParseArgs runs after Open and after the popup has joined the stack.
        _popup.ParseArgs(args);
        return _popup;
    }
    public PopupBase ShowPopup(PopupTypes popupType, object[] args, Boolean withFade = true)
    {
        PopupBase _popup = ShowPopup(popupType, withFade);
        _popup.ParseArgs(args);
        return _popup;
    }
    public PopupBase ShowFailPopup(FailPopupTypes popupType, Boolean withFade = true)
    {
        PopupBase _popup = ShowPopup(PopupTypes.FAIL, withFade);
        (_popup as FailPopup).SetUp(popupType);
        return _popup;
    }

    public void HidePopup(PopupBase popup, Boolean withFade = true)
    {
        // Remove works on any popup in the list, not just the top; afterwards, whichever popup is
        // at index 0 is re-enabled.
        _activePopups.Remove(popup);
        popup.Close(withFade);

        if (_activePopups.Count > 0)
        {
            _activePopups[0].EnableStuff();
            _activePopups[0].RefreshGUI();
        }
        else
        {
            //Event
            if (PopupFirstShownEvent != null)
                PopupFirstShownEvent(false);
        }
    }
    public void HideCurrentPopup(Boolean withFade = true)
    {
        if (isPopup)
        {
            HidePopup(_activePopups[0], withFade);
        }
    }

    /// <summary>
    /// CloseAll closes without fade and fires no PopupFirstShownEvent.
    /// </summary>
    public void CloseAll()
    {
        while (_activePopups.Count > 0)
        {
            PopupBase popup = _activePopups[0];
            _activePopups.RemoveAt(0);
            popup.Close(false);
        }
    }

    private void SceneLoadHandler(SceneType cur, SceneType prev)
    {
        CloseAll();
    }
}
