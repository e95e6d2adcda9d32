using System.Collections;
using UnityEngine;

/// <summary>
/// The opening scene's cutscene: the scene opens on the main menu; Play runs the camera's flight,
/// and when it has run the menu scene loads with the level selection shown.
/// </summary>
public class CSOpenCutscene : SingleScript<CSOpenCutscene>
{
    public GameObject cam;

    bool _isFinished;

    public bool isFinished { get { return _isFinished; } }

    void Awake()
    {
        InitialiseInstance();
        NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.MAIN_MENU, false);
    }

    public void StartCS()
    {
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        Animation flight = cam.GetComponent<Animation>();
        flight.Play();
        while (flight.isPlaying)
            yield return null;
        _isFinished = true;
        MainMenuManager.EnableMainMenuOnLoad(false);
        SceneLoader.LoadScene(SceneType.MENU);
    }
}
