using UnityEngine;

/// <summary>
/// A pooled object that draws one combined mesh.
/// </summary>
public class CombinerPoolProxy : MonoBehaviour
{
    private MeshFilter _filter;

    public MeshFilter Filter
    {
        get { return _filter; }
    }

    /// <summary>
    /// The renderer is found again with GetComponent, so only the filter is kept.
    /// </summary>
    public void Init(MeshRenderer renderer, MeshFilter filter)
    {
        _filter = filter;
    }
}
