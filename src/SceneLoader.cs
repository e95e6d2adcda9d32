/*
 * Runs in an intermediate loading scene. LoadScene records the previous and target scene types in
 * statics and loads the scene named "SceneLoader". There Awake clears the screen, shows the
 * localised loading plane unless the target is a level, raises StartScene_Event and writes prefs
 * to disk; Start then begins unloading unused assets. Once unloading is done, StartScene2_Event
 * fires and the scene mapped from the target type loads asynchronously through
 * Application.LoadLevelAsync.
 */
using UnityEngine;
using System;
using System.Collections;

public class SceneLoader : MonoBehaviour {

    public GameObject loadingPlane;
    public TextMesh loadingText;

    static SceneType _sceneType = SceneType.NONE;
    public static SceneType sceneType { get { return _sceneType; } }

    static SceneType _prevSceneType;
    public static SceneType prevSceneType { get { return _prevSceneType; } }

    AsyncOperation _cleanOp;

    public static Action<SceneType, SceneType> StartScene_Event;
    public static Action<SceneType, SceneType> StartScene2_Event; 

    void Awake() {
        GL.Clear(true, true, Color.black);
 
        if (_sceneType != SceneType.LEVEL) {
            loadingText.text = LocaleManager.GetText("Loading");
            loadingPlane.SetActive(true);
        }

        if (StartScene_Event != null)
            StartScene_Event(_sceneType, _prevSceneType);

        SaveManager.SaveAll();


    }

    void Start() {         
        _cleanOp = Resources.UnloadUnusedAssets();
        StartCoroutine(Unloading());
    }

    IEnumerator Unloading() {

        // Waits one frame before polling the unload operation.
        yield return null;

        while (!_cleanOp.isDone) { // wait end of asyn unload
            yield return null;
        }

        if (StartScene2_Event != null)
            StartScene2_Event(_sceneType, _prevSceneType);

        
        // A target other than MENU, LEVEL or OPENING loads nothing, so this loading scene stays
        // up.
        if (_sceneType == SceneType.MENU) {
            Application.LoadLevelAsync("MenuScene");
        } else if (_sceneType == SceneType.LEVEL) {
            Application.LoadLevelAsync("GameScene");
        } else if (_sceneType == SceneType.OPENING) {
            Application.LoadLevelAsync("CSOpening");
        }
    }

    public static void LoadScene(SceneType sceneType) {
        // The previous type is recorded even when NONE leaves the target unchanged, so calling
        // with NONE reloads the same target and sets the previous type equal to it.
        _prevSceneType = _sceneType;

        if (sceneType != SceneType.NONE) {
            _sceneType = sceneType;
        }

        Application.LoadLevel("SceneLoader");
    }
	
}
