using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The menu camera. In world view it stands at the current world's remoteness; zoomed, it stands
/// at proximity depth over a level, kept inside the world's bounds. Moves glide over MOVE_TIME, and
/// no level starts while the camera moves or the scene unloads.
/// </summary>
public class CameraController : SingleScript<CameraController>
{
    const float MOVE_TIME = 1f;
    const float FADE_TIME = 0.5f;

    public MeshRenderer skyStarsRenderer;
    public GameObject comets;

    bool _isWorldView = true;
    bool _isMoving;
    bool _isUnloading;

    public bool isWorldView { get { return _isWorldView; } }
    public bool loadingForbidden { get { return _isMoving || _isUnloading; } }

    void Awake()
    {
        InitialiseInstance();
    }

    /// <summary>
    /// Takes the current world: zoomed where the camera stands (as a world-completion scroll leaves
    /// it), or in world view.
    /// </summary>
    public void SetUp(bool zoomed)
    {
        MainMenuWorldItem world = SingleScript<MainMenuManager>.instance.currentWorld;
        _isWorldView = !zoomed;
        transform.position = zoomed ? ZoomPoint(world, transform.position) : world.remoteness;
    }

    /// <summary>
    /// Starts zoomed onto the level.
    /// </summary>
    public void SetUp(int world, int level)
    {
        MainMenuWorldItem worldItem = SingleScript<MainMenuManager>.instance[world];
        _isWorldView = false;
        transform.position = ZoomPoint(worldItem, worldItem[level].transform.position);
    }

    /// <summary>
    /// From the main menu to the level selection of the current world.
    /// </summary>
    public void ZoomToCurrent()
    {
        OutZoom();
    }

    public void OutZoom()
    {
        StartCoroutine(Glide(SingleScript<MainMenuManager>.instance.currentWorld.remoteness));
    }

    public void MoveToNext()
    {
        MoveToWorld(SingleScript<MainMenuManager>.instance.currentWorldNum + 1);
    }

    public void MoveToPrev()
    {
        MoveToWorld(SingleScript<MainMenuManager>.instance.currentWorldNum - 1);
    }

    /// <summary>
    /// The star field's fade; the comets show while it is not faded out.
    /// </summary>
    public void SetSkyFade(float value)
    {
        skyStarsRenderer.material.SetFloat("_Val", value);
        comets.SetActive(value > 0f);
    }

    public void SetStuffFade(float value)
    {
        foreach (MainMenuWorldItem world in SingleScript<MainMenuManager>.instance)
            world.SetStuffFade(value);
    }

    public void UnloadWithFade(SceneType sceneType)
    {
        StartCoroutine(Unload(sceneType));
    }

    void MoveToWorld(int index)
    {
        MainMenuManager menu = SingleScript<MainMenuManager>.instance;
        if (index < 0 || index >= GameConstants.WORLDS_COUNT)
            return;
        menu.currentWorld.SwitchLevelsOff();
        menu.SetCurrentWorld(index);
        menu.currentWorld.SwitchLevelsOn();
        StartCoroutine(Glide(menu.currentWorld.remoteness));
    }

    /// <summary>
    /// Glides to a world view; the menu GUI hides meanwhile and shows again for the new view.
    /// </summary>
    IEnumerator Glide(Vector3 target)
    {
        _isMoving = true;
        SingleScript<MenuGUI>.instance.Hide();
        Vector3 start = transform.position;
        for (float t = 0f; t < MOVE_TIME; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, t / MOVE_TIME);
            yield return null;
        }
        transform.position = target;
        _isWorldView = true;
        _isMoving = false;
        SingleScript<MenuGUI>.instance.Show();
    }

    IEnumerator Unload(SceneType sceneType)
    {
        _isUnloading = true;
        yield return new WaitForSeconds(FADE_TIME);
        SceneLoader.LoadScene(sceneType);
    }

    static Vector3 ZoomPoint(MainMenuWorldItem world, Vector3 point)
    {
        CameraBounds bounds = world.bounds;
        return new Vector3(Mathf.Clamp(point.x, bounds.right, bounds.left), Mathf.Clamp(point.y, bounds.bottom, bounds.top), world.proximity.z);
    }
}
