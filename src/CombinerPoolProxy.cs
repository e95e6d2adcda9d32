using UnityEngine;

/// <summary>
/// A pooled object that draws one combined mesh.
/// </summary>
public class CombinerPoolProxy : MonoBehaviour
{
    public MeshFilter Filter
    {
        get { throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween"); }
    }

    public void Init(MeshRenderer renderer, MeshFilter filter)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }
}
