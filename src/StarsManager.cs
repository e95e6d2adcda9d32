using System;

/// <summary>
/// The stars collected in a level (0..3).
/// </summary>
public static class StarsManager
{
    public static event Action<int> StarCountChanged_Event;

    public static int StarsCount
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// Called before the finale; StarsCount and GetStar stay valid afterwards.
    /// </summary>
    public static void DepricateSet()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public static StarController GetStar(int index)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
