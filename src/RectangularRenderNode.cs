using UnityEngine;

/// <summary>
/// A square halo quad around a single point, its sides along the given direction and across it.
/// The shape is that one point, and the quad is the node's one additional element.
/// </summary>
public class RectangularRenderNode : RenderNode
{
    private Vector3 _direction = Vector3.forward;
    private float _size;

    public RectangularRenderNode(Vector3 position)
        : base(RenderType.OTHER, Resources.Load("Materials/Halo") as Material, position.y)
    {
        _additionalVertsCount = 4;
        _additionalTrisCount = 2;
        SetShape(new Vector3[] { position });
    }

    public override void CalculateVertsIndsUvs()
    {
        Vector3 centre = _shape[0] - _rendGameObject.transform.position;
        Vector3 forward = _direction * _size * 0.5f;
        Vector3 side = Vector3.Cross(Vector3.up, _direction) * _size * 0.5f;

        _vertexes[0] = centre - side - forward;
        _vertexes[1] = centre - side + forward;
        _vertexes[2] = centre + side + forward;
        _vertexes[3] = centre + side - forward;
        _uvs[0] = new Vector2(0, 0);
        _uvs[1] = new Vector2(0, 1);
        _uvs[2] = new Vector2(1, 1);
        _uvs[3] = new Vector2(1, 0);
        // Clockwise seen from above, so the quad faces up.
        _indexes[0] = 0;
        _indexes[1] = 1;
        _indexes[2] = 2;
        _indexes[3] = 0;
        _indexes[4] = 2;
        _indexes[5] = 3;
    }

    /// <summary>
    /// The side length; 0 hides the halo.
    /// </summary>
    public void SetSize(float size)
    {
        _size = size;
        SetVisible(size > 0);
        SetShape(_shape);
    }

    public void SetDirection(Vector3 forward)
    {
        _direction = forward;
        SetShape(_shape);
    }

    public void SetPosition(Vector3 position)
    {
        SetShape(new Vector3[] { position });
    }
}
