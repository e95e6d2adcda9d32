using System;
using UnityEngine;

public class ResourcesManager : SingleScript<ResourcesManager>
{
    public void SetCSLightmap(int world)
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }

    public void UpdateLigthmap()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }
}
