using System;
using UnityEngine;

public class GameManager : SingleScript<GameManager>
{
    public event Action LevelComplete_Event;

    public bool isUnloading { get { throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); } }

    public void OnComplete()
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void OnPause()
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void OnResume()
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void OnFinish()
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void UnloadWithFade(SceneType sceneType)
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
