using System;
using UnityEngine;

/// <summary>
/// The firefly that carries the player's energy in a level.
/// </summary>
public class Firefly : MonoBehaviour
{
    public void Disable()
    {
        throw new NotImplementedException("Shop and energy, achievements and Google Play, analytics, notifications and the main menu popup");
    }
}
