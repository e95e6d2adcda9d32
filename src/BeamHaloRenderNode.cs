using UnityEngine;

/// <summary>
/// A halo ribbon along a polyline.
/// </summary>
public class BeamHaloRenderNode : SplineRenderNode
{
    public BeamHaloRenderNode(Vector3[] shape, float width)
        : base(RenderType.OTHER, null, width, 1f)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }
}
