using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Every descendant, depth first; the transform itself is not included.
    /// </summary>
    public static Transform[] GetAllChildren(this Transform t)
    {
        return t.GetAllChildrenList().ToArray();
    }

    public static List<Transform> GetAllChildrenList(this Transform t)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in t)
        {
            children.Add(child);
            children.AddRange(child.GetAllChildrenList());
        }
        return children;
    }

    /// <summary>
    /// The direct children only.
    /// </summary>
    public static Transform[] GetTopChildren(this Transform t)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in t)
            children.Add(child);
        return children.ToArray();
    }
}
