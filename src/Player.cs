using UnityEngine;

/// <summary>
/// The character of a level.
/// </summary>
public class Player : SingleScript<Player>
{
    public void PlayClip(int clip)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
