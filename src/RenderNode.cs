using UnityEngine;

/// <summary>
/// A mesh built in code on a render object of its own, placed at the given height. SetShape sizes
/// the buffers from the shape and the per-element counts, then CalculateVertsIndsUvs fills them and
/// the mesh is updated.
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

    private Mesh _mesh = new Mesh();

    protected RenderNode(RenderType renderType, Material material, float height)
    {
        _rendGameObject = new GameObject("RenderNode " + renderType);
        _rendGameObject.transform.position = new Vector3(0, height, 0);
        _rendGameObject.AddComponent<MeshFilter>().mesh = _mesh;
        _rendGameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
    }

    public abstract void CalculateVertsIndsUvs();

    /// <summary>
    /// The buffers are made anew only when the shape's length or the end caps change.
    /// </summary>
    public void SetShape(Vector3[] shape)
    {
        if (_vertexes == null || _gagSwitched || shape.Length != _shapeLen)
        {
            _baseVertexCount = (shape.Length - 1) * _singleElemVertCount;
            _baseTrianglesCount = (shape.Length - 1) * _singleElemTrianglesCount * 3;
            _vertexes = new Vector3[_baseVertexCount + _additionalVertsCount];
            _uvs = new Vector2[_vertexes.Length];
            _indexes = new int[_baseTrianglesCount + _additionalTrisCount * 3];
            _gagSwitched = false;
        }

        _shape = shape;
        _shapeLen = shape.Length;
        CalculateVertsIndsUvs();

        _mesh.Clear();
        _mesh.vertices = _vertexes;
        _mesh.uv = _uvs;
        _mesh.triangles = _indexes;
    }

    public void SetVisible(bool visible)
    {
        _rendGameObject.SetActive(visible);
    }
}
