using System;
using UnityEngine;

public class CameraController : SingleScript<CameraController>
{
    public MeshRenderer skyStarsRenderer;
    public GameObject comets;

    public bool isWorldView { get { throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game"); } }
    public bool loadingForbidden { get { throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game"); } }

    public void SetUp(bool nextWorld)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void SetUp(int world, int level)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void ZoomToCurrent()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void OutZoom()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void MoveToNext()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void MoveToPrev()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void SetSkyFade(float value)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void SetStuffFade(float value)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void UnloadWithFade(SceneType sceneType)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }
}
