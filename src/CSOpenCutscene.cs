using System;
using UnityEngine;

/// <summary>
/// The opening scene's cutscene.
/// </summary>
public class CSOpenCutscene : SingleScript<CSOpenCutscene>
{
    public GameObject cam;

    public bool isFinished { get { throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game"); } }

    public void StartCS()
    {
        throw new NotImplementedException("The start, scene loading, input and the world and level menu, with the example that starts the game");
    }
}
