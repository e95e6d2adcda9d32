using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The base of every popup. PopupManager opens, stacks and closes it; the subclasses fill the
/// hooks.
/// </summary>
public class PopupBase : CustomBehaviour
{
    const float FADE_TIME = 0.3f;

    private bool _isInFade;
    private Collider[] _stoppedColliders = new Collider[0];

    public bool isInFade { get { return _isInFade; } }

    public virtual void BuildGUI() { }

    protected virtual void CloseGUI() { }

    public virtual void RefreshGUI() { }

    public virtual void ParseArgs(Dictionary<string, string> args) { }

    public virtual void ParseArgs(object[] args) { }

    /// <summary>
    /// Builds the GUI at once; the fade only keeps PopupManager.isFaiding set while it runs.
    /// </summary>
    public void Open(bool withFade)
    {
        BuildGUI();
        if (withFade)
            StartCoroutine(Fade(false));
    }

    /// <summary>
    /// Runs CloseGUI at once and removes the popup, after the fade when there is one.
    /// </summary>
    public void Close(bool withFade)
    {
        CloseGUI();
        if (withFade)
            StartCoroutine(Fade(true));
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Stops the popup's buttons while another popup lies over it: their colliders no longer take
    /// touches. Each call adds to the stopped ones, so EnableStuff gives back all of them.
    /// </summary>
    public void DisableStuff()
    {
        Collider[] enabled = GetComponentsInChildren<Collider>().Where(c => c.enabled).ToArray();
        foreach (Collider c in enabled)
            c.enabled = false;
        _stoppedColliders = _stoppedColliders.Concat(enabled).ToArray();
    }

    public void EnableStuff()
    {
        foreach (Collider c in _stoppedColliders)
            if (c) c.enabled = true;
        _stoppedColliders = new Collider[0];
    }

    IEnumerator Fade(bool destroyAfter)
    {
        _isInFade = true;
        NonScriptableSingleton<PopupManager>.instance.isFaiding = true;
        yield return new WaitForSeconds(FADE_TIME);
        _isInFade = false;
        NonScriptableSingleton<PopupManager>.instance.isFaiding = false;
        if (destroyAfter)
            Destroy(gameObject);
    }
}
