using UnityEngine;

/// <summary>
/// The firefly that carries the player's energy in a level.
/// </summary>
public class Firefly : MonoBehaviour
{
    void Awake()
    {
        FireflyManager.firefly = this;
    }

    /// <summary>
    /// Takes the firefly out of the level once it is over.
    /// </summary>
    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
