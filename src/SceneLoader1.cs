/*
 * Drives the same loading-scene flow using SceneManager.LoadSceneAsync for the final load. Its
 * statics and events are separate from SceneLoader's, so setting a target or subscribing on one
 * class does not affect the other. LoadScene still switches through Application.LoadLevel to the
 * scene named "SceneLoader". From there, Awake shows the loading plane unless the target is a
 * level, raises the first event and writes prefs. Start unloads unused assets, then the second
 * event fires and the target scene loads.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

public class SceneLoader1 : MonoBehaviour {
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

        yield return null;

        while (!_cleanOp.isDone) { // wait end of asyn unload
            yield return null;
        }

        if (StartScene2_Event != null)
            StartScene2_Event(_sceneType, _prevSceneType);

       
        // Only MENU, LEVEL and OPENING map to a scene; any other target leaves the loading scene
        // up.
        if (_sceneType == SceneType.MENU) {
            SceneManager.LoadSceneAsync("MenuScene");
        } else if (_sceneType == SceneType.LEVEL) {
            SceneManager.LoadSceneAsync("GameScene");
        } else if (_sceneType == SceneType.OPENING) {
            SceneManager.LoadSceneAsync("CSOpening");
        }
    }

    public static void LoadScene(SceneType sceneType) {
        // Records the previous type even when NONE keeps the current target.
        _prevSceneType = _sceneType;

        if (sceneType != SceneType.NONE) {
            _sceneType = sceneType;
        }

        Application.LoadLevel("SceneLoader");
    }

}
