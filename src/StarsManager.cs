using System;
using System.Collections.Generic;

/// <summary>
/// The stars lit in a level (0..3), in the order the beams lit them. A star stays lit.
/// </summary>
public static class StarsManager
{
    private static List<StarController> _stars = new List<StarController>();
    private static bool _isDepricated;

    public static event Action<int> StarCountChanged_Event;

    public static int StarsCount
    {
        get { return _stars.Count; }
    }

    /// <summary>
    /// Called before the finale: no star lights up any more. StarsCount and GetStar stay valid.
    /// </summary>
    public static void DepricateSet()
    {
        _isDepricated = true;
    }

    public static StarController GetStar(int index)
    {
        return _stars[index];
    }

    /// <summary>
    /// A new level starts with no star lit.
    /// </summary>
    internal static void Clear()
    {
        _stars.Clear();
        _isDepricated = false;
    }

    /// <summary>
    /// A beam passed the star.
    /// </summary>
    internal static void Light(StarController star)
    {
        if (_isDepricated || _stars.Contains(star)) return;
        _stars.Add(star);
        star.Light();
        if (StarCountChanged_Event != null) StarCountChanged_Event(_stars.Count);
    }
}
