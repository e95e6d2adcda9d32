using UnityEngine;

/// <summary>
/// Gamepad selection data of a GolButton; nothing reads it yet.
/// </summary>
public class GamepadButtonControl : MonoBehaviour
{
}
