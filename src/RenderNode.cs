using UnityEngine;

/// <summary>
/// A mesh built in code on a render object of its own. SetShape sizes the buffers from the shape
/// and the per-element counts, then CalculateVertsIndsUvs fills them and the mesh is updated.
/// </summary>
public abstract class RenderNode
{
    protected int _singleElemVertCount;
    protected int _singleElemTrianglesCount;
    protected int _additionalVertsCount;
    protected int _additionalTrisCount;
    protected Vector2 _uvBaseVerticalLimits;
    protected Vector2 _uvOffset;
    /// <summary>
    /// Set when the end caps are toggled, so the buffers must be rebuilt.
    /// </summary>
    protected bool _gagSwitched;
    protected Vector3[] _shape;
    protected int _shapeLen;
    protected Vector3[] _vertexes;
    protected Vector2[] _uvs;
    protected int[] _indexes;
    protected int _baseVertexCount;
    /// <summary>
    /// The body's index count: (_shapeLen - 1) * _singleElemTrianglesCount * 3.
    /// </summary>
    protected int _baseTrianglesCount;
    protected GameObject _rendGameObject;

    protected RenderNode(RenderType renderType, Material material, float height)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    public abstract void CalculateVertsIndsUvs();

    public void SetShape(Vector3[] shape)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }

    public void SetVisible(bool visible)
    {
        throw new System.NotImplementedException("Render helpers: spline, halo and plane meshes, batching, texture scrolling and the tween");
    }
}
