using System;
using UnityEngine;

/// <summary>
/// Holds the level scene's shared objects and the new-beam event.
/// </summary>
public class LevelDummyHolder : SingleScript<LevelDummyHolder>
{
    public GameObject skipHelper;
    public Transform BackgroundPlane2;
    public Renderer back2;

    public event Action NewBeam_Event;

    private bool _isNewBeam;

    /// <summary>
    /// Asks for NewBeam_Event, so that every beam is traced again. It is raised once at the end of
    /// the frame however often it was asked for, and never inside a trace that asks for it.
    /// </summary>
    public void GenerateNewBeamEvent()
    {
        _isNewBeam = true;
    }

    private void LateUpdate()
    {
        if (_isNewBeam)
        {
            _isNewBeam = false;
            if (NewBeam_Event != null) NewBeam_Event();
        }
    }
}
