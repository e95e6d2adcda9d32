using UnityEngine;

/// <summary>
/// A square halo quad lying in the horizontal plane.
/// </summary>
public class RectangularRenderNode : RenderNode
{
    public RectangularRenderNode(Vector3 position)
        : base(RenderType.OTHER, null, position.y)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    public override void CalculateVertsIndsUvs()
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    /// <summary>
    /// 0 hides the halo.
    /// </summary>
    public void SetSize(float size)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    public void SetDirection(Vector3 forward)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    public void SetPosition(Vector3 position)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }
}
