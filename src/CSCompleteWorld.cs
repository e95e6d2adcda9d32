/*
 * Plays the menu-scene sequence that follows a world completion. A static flag, set through
 * SetStart before this scene loads, decides in Start what runs. One path plays a sun-birth effect
 * and then a completion popup; the other scrolls the camera to the next world. Awake hides the
 * menu GUI whenever a sequence is pending, and Move or the last-world branch of MoveToWorld shows
 * it again and re-enables input. Move steps the camera at a fixed speed each frame, and when it
 * crosses from a full world into one that is not yet full it fades sky and stuff in proportion to
 * the distance covered.
 */
using UnityEngine;
using System.Collections;

public class CSCompleteWorld : SingleScript<CSCompleteWorld> {

    /// <summary>
    /// Static, so a value set through SetStart before this scene loads is still there when Awake
    /// and Start read it; NONE means no sequence runs.
    /// </summary>
    public static OpenWorld worldCompleted { get; private set; }

    /// <summary>
    /// Units per second, scaled by Time.deltaTime in Move; at 30 frames per second each step covers
    /// 20 units.
    /// </summary>
    const float WORLD_SCROLL_SPEED = 600.0f;

    public Transform cam;
    

    /// <summary>
    /// Recomputed at the start of each Move; the sky and stuff fades change only while it is true.
    /// </summary>
    bool _needFade;
    /// <summary>
    /// The spawned sun-birth effect, destroyed once the particle system on its first child stops
    /// playing.
    /// </summary>
    GameObject _sunBorn;

    void Awake() {
        // Registers this component as the shared instance before Start or any other script reads
        // it.
        InitialiseInstance();

        if (worldCompleted != OpenWorld.NONE)
            MenuGUI.instance.Hide();
    }

    void Start() {
        if (worldCompleted == OpenWorld.MOVE_N_OPEN) {            
            // Applies the cutscene lightmap for the current world and starts sky fully faded and
            // stuff at 0.8, the same end values Move's fade reaches; BornThenPopUp later sets both
            // back to 0.
            ResourcesManager.instance.SetCSLightmap(PlayerProfile.currentLevel.Key);
            CameraController.instance.SetSkyFade(1.0f);
            CameraController.instance.SetStuffFade(0.8f);
            // The last world gets the game-complete popup instead of the world-complete one.
            if(PlayerProfile.currentLevel.Key < PlayerProfile.WORLD_COUNT - 1 )
            StartCoroutine(BornThenPopUp(PopupTypes.COMPLETE));
            else
            StartCoroutine(BornThenPopUp(PopupTypes.COMPLETE_GAME));

        } else if (worldCompleted == OpenWorld.JUST_MOVE) {
            // Scrolls to the next world after a one-second delay.
            MoveToWorld(1.0f);
        }
    }

    /// <summary>
    /// Clears the pending state first so the sequence runs only once. A negative time means no
    /// delay. On the last world the camera stays put and its levels, the suns in view, input and GUI
    /// come back straight away.
    /// </summary>
    public void MoveToWorld(float time = -1.0f) {
        worldCompleted = OpenWorld.NONE;

        if (MainMenuManager.instance.currentWorldNum < PlayerProfile.WORLD_COUNT - 1) {
            // Advances the current world before Move starts, so inside Move currentWorld is the
            // destination and curWorld.prev is the world being left.
            MainMenuManager.instance.SetCurrentWorld(MainMenuManager.instance.currentWorldNum + 1);
            StartCoroutine(Move(time));
        } else {
            MainMenuManager.instance.currentWorld.SwitchLevelsOn();
            MainMenuManager.instance.SwitchWorldsParticles();
            CameraController.instance.SetUp(false);
            InputManager.instance.SetEnable(true);
            MenuGUI.instance.Show();
        }
    }

    public static void SetStart(OpenWorld value) {
        worldCompleted = value;
    }

    /// <summary>
    /// Factor runs from 0 to 1 along the path; at 0.5 the sky fade is 0.5 and the stuff fade 0.4.
    /// </summary>
    void UpdateSkyFadeRoutine(float factor) {
        if (_needFade) {
            CameraController.instance.SetSkyFade(Mathf.Lerp(0.0f, 1.0f, factor));
            CameraController.instance.SetStuffFade(Mathf.Lerp(0.0f,0.8f, factor));
        }
    }

    IEnumerator Move(float time) {

        if (time > 0.0f) {
            yield return new WaitForSeconds(time);
        }

        var curWorld = MainMenuManager.instance.currentWorld;
        var curWNum = curWorld.number;

        // Fades only when the world just left is full and the destination is not; for example,
        // leaving full world 2 for unfinished world 3.
        _needFade = PlayerProfile.IsWorldFull(curWNum - 1) && !PlayerProfile.IsWorldFull(curWNum);

        var oldPos = cam.position;
        var target = curWorld[0].transform.position;
        // The camera always ends at depth 550, whatever the depth of the destination's first
        // level.
        target.z = 550.0f;

        // Direction and total length are fixed from the starting position; each frame's progress
        // is then measured back to oldPos.
        var dir = target - oldPos;
        var totalLen = dir.magnitude;
        dir.Normalize();

        while (true) {

            var curPos = cam.position + dir * WORLD_SCROLL_SPEED * Time.deltaTime;
            var curLen = Vector3.Distance(curPos, oldPos);

            // Once the next step would reach or pass the target, the camera snaps to it. For
            // example, with totalLen 1000 and 20 units a frame, the 50th step gives curLen 1000,
            // which is not less, so it snaps.
            if (curLen < totalLen) {
                cam.position = curPos;
                UpdateSkyFadeRoutine(curLen / totalLen);
            } else {
                cam.position = target;
                UpdateSkyFadeRoutine(1.0f);

                // If the destination world is already full, the current level is reset to that
                // world's first level.
                if(PlayerProfile.isCurrentWorldFull) {
				    PlayerProfile.instance.SetCurrentLevel(curWNum, 0);
				}
				// Levels are swapped only after arrival, so the old world's levels stay on during
				// the scroll.
				curWorld.prev.SwitchLevelsOff();
				curWorld.SwitchLevelsOn();
				CameraController.instance.SetUp(true);
				InputManager.instance.SetEnable(true);
				MenuGUI.instance.Show();
                break;
            }

            yield return null;
        }
    
    }

    IEnumerator BornThenPopUp(PopupTypes popupType) {
        // Spawned at the position of the current world's main sun.
        _sunBorn = (GameObject)Instantiate(Resources.Load("Prefabs/SunBorn"), MainMenuManager.instance.currentWorld.mainSun.transform.position, Quaternion.identity);
        ParticleSystem sunBorn = _sunBorn.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        // The sound, lightmap update, fade reset and sun activation all happen after this
        // 3.1-second wait.
        yield return new WaitForSeconds(3.1f);
        SoundManager.PlaySound("SunBorn",false);
        ResourcesManager.instance.UpdateLigthmap();
        CameraController.instance.SetSkyFade(0.0f);
        CameraController.instance.SetStuffFade(0.0f);
        MainMenuManager.instance.currentWorld.mainSun.SetActive(true);
        // Polls once per frame until the child particle system stops, and only then destroys the
        // effect.
        while (sunBorn.isPlaying) {
            yield return null;
        }
        Destroy(_sunBorn);
        // Each main sun is shown only for a full world.
        for (int i = 0; i < PlayerProfile.WORLD_COUNT; i++) { 
            MainMenuManager.instance[i].mainSun.SetActive(PlayerProfile.IsWorldFull(i));
        }
        yield return new WaitForSeconds(1.0f);
        PopupManager.instance.ShowPopup(popupType, true);
    }
}
