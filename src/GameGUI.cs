using UnityEngine;

/// <summary>
/// The level's HUD.
/// </summary>
public class GameGUI : SingleScript<GameGUI>
{
}
