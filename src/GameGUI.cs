using UnityEngine;

/// <summary>
/// The level's HUD; its pause button sends OnPause.
/// </summary>
public class GameGUI : SingleScript<GameGUI>
{
    private void Awake()
    {
        InitialiseInstance();
    }

    private void OnPause()
    {
        NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.PAUSE);
    }
}
