using UnityEngine;

/// <summary>
/// The common base of the game's behaviours; it adds nothing of its own to MonoBehaviour.
/// </summary>
public class CustomBehaviour : MonoBehaviour
{
}
