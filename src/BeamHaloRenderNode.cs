using UnityEngine;

/// <summary>
/// A halo ribbon of the given width along a polyline, at height 0.
/// </summary>
public class BeamHaloRenderNode : SplineRenderNode
{
    public BeamHaloRenderNode(Vector3[] shape, float width)
        : base(RenderType.OTHER, Resources.Load("Materials/BeamHalo") as Material, width, 1f)
    {
        SetShape(shape);
    }
}
