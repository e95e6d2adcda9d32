/*
 * Builds a flat ribbon mesh of a set width along a polyline of points, filling the vertex, UV and
 * index buffers inherited from RenderNode. Each segment between two points becomes six vertices in
 * three rows (one edge, the centre line, the other edge) and four triangles. Where a neighbouring
 * segment turns by less than 90 degrees, the corners are pushed out to where the offset edges
 * meet, so the joint closes. Optional end caps add a half-width piece before the first point and
 * after the last. The U coordinate runs along the length, scaled by width, and can continue from a
 * value given to SetUVStart.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SplineRenderNode : RenderNode
{
    /// <summary>
    /// Full width of the ribbon; each edge lies half of it from the centre line.
    /// </summary>
    protected float _splineWidth;
    /// <summary>
    /// Number of end caps, 2 or 0, toggled by SwitchGags.
    /// </summary>
    protected int _additionalSegCount;
    /// <summary>
    /// Divisor for U per width of length. A negative value instead stretches the texture so that a
    /// whole number of repeats covers the total length.
    /// </summary>
    protected float _tileFactor;
    /// <summary>
    /// Set by SetUVStart and cleared at the end of CalculateVertsIndsUvs, so a start value holds
    /// for one calculation only.
    /// </summary>
    private bool _nonZeroStart;

    /// <summary>
    /// Passes height 0 to the base and sets no shape, so points are supplied separately.
    /// </summary>
    protected SplineRenderNode(RenderType renderType, Material material, float width, float tileFactor)
        : base(renderType, material, 0)
    {
        InitSplineRenderNode(tileFactor, width);
    }

    public SplineRenderNode(Vector3[] shapes, Material material, float width, float height, float tileFactor = 1)
        : base(RenderType.OTHER, material, height)
    {
        // The element counts are set before SetShape is called.
        InitSplineRenderNode(tileFactor, width);
        SetShape(shapes);
    }

    public Vector3 this[int index]
    {
        get { return _shape[index]; }
    }

    private void InitSplineRenderNode(float tile, float width)
    {
        // One element is 6 vertices and 4 triangles, and the caps start on, so the extra space is
        // 12 vertices and 8 triangles. The body uses V from 0 to 0.5, and the caps use the upper
        // half.
        _singleElemVertCount = 6;
        _singleElemTrianglesCount = 4;
        _additionalSegCount = 2;
        _additionalVertsCount = _singleElemVertCount * _additionalSegCount;
        _additionalTrisCount = _singleElemTrianglesCount * _additionalSegCount;
        _uvBaseVerticalLimits = new Vector2(0, 0.5f);
        _tileFactor = tile;
        _splineWidth = width;
    }

    public float Width { get { return _splineWidth; } }

    /// <summary>
    /// Only a real change flags _gagSwitched and recomputes the extra counts; for example, turning
    /// caps off gives 0 extra vertices and 0 extra triangles.
    /// </summary>
    public void SwitchGags(bool on)
    {
        int oldCount = _additionalSegCount;

        _additionalSegCount = (on) ? 2 : 0;

        if (oldCount != _additionalSegCount)
        {
            _gagSwitched = true;
            _additionalVertsCount = _singleElemVertCount * _additionalSegCount;
            _additionalTrisCount = _singleElemTrianglesCount * _additionalSegCount;
        }
    }

    public float uvCurrentStart { get; private set; }

    public void SetUVStart(float start)
    {
        uvCurrentStart = start;
        _nonZeroStart = true;
    }

    public override void CalculateVertsIndsUvs()
    {
        // With fewer than two points there is no segment, and nothing is written.
        if (_shapeLen < 2)
        {
            return;
        }

        if (_nonZeroStart == false)
        {
            uvCurrentStart = 0;
        }

        float halfWidth = _splineWidth * 0.5f;

        // v1s and v2s hold each segment's start and end points, distances holds its length, and
        // tempDistance sums the total length.
        Vector3[] v1s = new Vector3[_shapeLen];
        Vector3[] v2s = new Vector3[_shapeLen];
        float[] distances = new float[_shapeLen];
        float tempDistance = 0;

        for (int q = 0; q < _shapeLen - 1; ++q)
        {
            v1s[q] = _shape[q];
            v2s[q] = _shape[q + 1];
            distances[q] += (v2s[q] - v1s[q]).magnitude;
            tempDistance += distances[q];
        }

        //one UV horizontal unit side == splineWidth
        float vFactor = tempDistance / _splineWidth * _uvBaseVerticalLimits.y;
        // vFactor is the total length in widths times the vertical limit, and dividing it by its
        // rounded value makes negative-tile U add up to a whole number. For length 11 and width 2,
        // vFactor is 2.75, which rounds to 3, giving a coefficient of 0.9167 and a total U of 3.
        float uvCorrectCoeff = vFactor / Mathf.Round(vFactor);

        for (int p = 0; p < _shapeLen - 1; ++p)
        {
            // Each segment owns six consecutive vertices and twelve consecutive indices, so
            // segment 2 starts at vertex 12 and index 24.
            int baseVertIndex = p * _singleElemVertCount;
            int baseIndInds = p * _singleElemTrianglesCount * 3;
            //direction normalized
            Vector3 direction = (v2s[p] - v1s[p]).normalized;
            // sideDirection is perpendicular to the segment in the XZ plane: for a segment along
            // +X, the cross with up gives +Z.
            Vector3 sideDirection = Vector3.Cross(direction, Vector3.up).normalized;
            //previous be-spline seg
            bool hasPrevSeg = p > 0;
            Vector3 pros = Vector3.zero;
            Vector3 pros2 = Vector3.zero;
            Vector3 prosv = Vector3.zero;
            Vector3 prosvSidev = Vector3.zero;

            // For the first segment the previous direction stays zero, so l2 stays zero and the
            // start corner is square.
            if (hasPrevSeg)
            {
                pros = _shape[p - 1];
                pros2 = _shape[p];
                prosv = (pros2 - pros).normalized;
                prosvSidev = Vector3.Cross(prosv, Vector3.up).normalized;
            }

            //next be-spline seg
            bool hasNextSeg = p < _shapeLen - 2;
            Vector3 next = Vector3.zero;
            Vector3 next2 = Vector3.zero;
            Vector3 nextv = Vector3.zero;
            Vector3 nextvSidev = Vector3.zero;

            if (hasNextSeg)
            {
                next = _shape[p + 1];
                next2 = _shape[p + 2];
                nextv = (next2 - next).normalized;
                nextvSidev = Vector3.Cross(nextv, Vector3.up).normalized;
            }

            //left
            Vector3 l1 = Vector3.zero;
            Vector3 l2 = Vector3.zero;

            //right
            Vector3 r1 = Vector3.zero;
            Vector3 r2 = Vector3.zero;

            // left
            if (hasPrevSeg)
            {
                // Only turns under 90 degrees (a positive dot product) are joined; sharper turns
                // leave the corners as they are.
                float dot = Vector3.Dot(prosv, direction);
                if (dot > 0)
                {
                    // The + side edges of the previous and the current segment are each lengthened
                    // by a full width at both ends, so their lines can cross near the joint. The
                    // crossing is found in the XZ plane.
                    Vector3 A1 = pros + prosvSidev * halfWidth + -prosv * halfWidth * 2;
                    Vector3 B1 = pros2 + prosvSidev * halfWidth + prosv * halfWidth * 2;
                    
                    Vector3 A2 = v1s[p] + sideDirection * halfWidth + -direction * halfWidth * 2;
                    Vector3 B2 = v2s[p] + sideDirection * halfWidth + direction * halfWidth * 2;

                    Vector2 insPoint = Vector2.zero;

                    bool hasIntersect = MathExt.IntersectionVec2(
                                           new Vector2(A1.x, A1.z),
                                           new Vector2(B1.x, B1.z),
                                           new Vector2(A2.x, A2.z),
                                           new Vector2(B2.x, B2.z),
                                           ref insPoint
                        );

                    if (hasIntersect)
                    {
                        Vector3 thirdVert = new Vector3(insPoint.x, _rendGameObject.transform.position.y, insPoint.y);
                        // l2 is the shift from the square start corner on the + side to the
                        // crossing point. It is added on the + side and subtracted on the − side.
                        l2 = thirdVert - (v1s[p] + sideDirection * halfWidth);
                    }
                }
            }

            // right
            if (hasNextSeg)
            {
                // Same construction at the end of the segment against the next one, giving r2 for
                // the end corners.
                float dot = Vector3.Dot(direction, nextv);
                if (dot > 0)
                {
                    Vector3 A1 = v1s[p] + sideDirection * halfWidth + -direction * halfWidth * 2;
                    Vector3 B1 = v2s[p] + sideDirection * halfWidth + direction * halfWidth * 2;
                    
                    Vector3 A2 = next + nextvSidev * halfWidth + -nextv * halfWidth * 2;
                    Vector3 B2 = next2 + nextvSidev * halfWidth + nextv * halfWidth * 2;

                    Vector2 insPoint = Vector2.zero;

                    bool hasIntersect = MathExt.IntersectionVec2(
                                            new Vector2(A1.x, A1.z),
                                            new Vector2(B1.x, B1.z),
                                            new Vector2(A2.x, A2.z),
                                            new Vector2(B2.x, B2.z),
                                            ref insPoint
                        );

                    if (hasIntersect)
                    {
                        Vector3 thirdVert = new Vector3(insPoint.x, _rendGameObject.transform.position.y, insPoint.y);
                        r2 = thirdVert - (v2s[p] + sideDirection * halfWidth);
                    }
                }
            }

            // Vertex layout: 0 and 1 are the end and start on the − side, 2 and 3 are the start
            // and end on the centre line, and 4 and 5 are the start and end on the + side.
            _vertexes[baseVertIndex] = v2s[p] - sideDirection * halfWidth - r2;
            _vertexes[baseVertIndex + 1] = v1s[p] - sideDirection * halfWidth - l2;
            _vertexes[baseVertIndex + 2] = v1s[p];
            _vertexes[baseVertIndex + 3] = v2s[p];
            _vertexes[baseVertIndex + 4] = v1s[p] + sideDirection * halfWidth + l2;
            _vertexes[baseVertIndex + 5] = v2s[p] + sideDirection * halfWidth + r2;
            float defHeight = 0;

            // Every vertex, including the shifted corners, is flattened to height 0.
            for (int q = 0; q < _singleElemVertCount; ++q)
            {
                _vertexes[baseVertIndex + q].y = defHeight;
            }

            // The signs choose which way a joint shift moves the edge U. Without a neighbour the
            // direction is zero, so the sign is -1, but xl or xr is then 0 and nothing moves.
            float sideL = (Vector3.Cross(prosv, direction).y < 0) ? 1 : -1;
            float sideR = (Vector3.Cross(nextv, direction).y < 0) ? 1 : -1;

            float xl, xr, xt;

            // xt is the segment's U length: length 4, width 2, limit 0.5 and tile 1 give 1. xl and
            // xr convert the joint shifts the same way.
            if (_tileFactor < 0)
            {
                xl = l2.magnitude / _splineWidth * _uvBaseVerticalLimits.y / uvCorrectCoeff;
                xr = r2.magnitude / _splineWidth * _uvBaseVerticalLimits.y / uvCorrectCoeff;
                xt = distances[p] / _splineWidth * _uvBaseVerticalLimits.y / uvCorrectCoeff;
            }
            else
            {
                xl = l2.magnitude / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
                xr = r2.magnitude / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
                xt = distances[p] / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
            }

            // V is the lower limit on the − side, half the upper limit on the centre line and the
            // full upper limit on the + side, which gives 0, 0.25 and 0.5 with the initial limits.
            _uvs[baseVertIndex] = _uvOffset + new Vector2(uvCurrentStart + xt - sideR * xr, _uvBaseVerticalLimits.x);
            _uvs[baseVertIndex + 1] = _uvOffset + new Vector2(uvCurrentStart - sideL * xl, _uvBaseVerticalLimits.x);
            _uvs[baseVertIndex + 2] = _uvOffset + new Vector2(uvCurrentStart, _uvBaseVerticalLimits.y * 0.5f);
            _uvs[baseVertIndex + 3] = _uvOffset + new Vector2(uvCurrentStart + xt, _uvBaseVerticalLimits.y * 0.5f);
            _uvs[baseVertIndex + 4] = _uvOffset + new Vector2(uvCurrentStart + sideL * xl, _uvBaseVerticalLimits.y);
            _uvs[baseVertIndex + 5] = _uvOffset + new Vector2(uvCurrentStart + xt + sideR * xr, _uvBaseVerticalLimits.y);
            // The next segment starts where this one's U ended, so the texture runs on across
            // joints. After the last segment, uvCurrentStart holds the end U.
            uvCurrentStart += xt;

            // The four triangles fan out from the end centre vertex 3: (3,0,1), (3,1,2), (3,2,4)
            // and (3,4,5).
            _indexes[baseIndInds] = baseVertIndex + 3;
            _indexes[baseIndInds + 1] = baseVertIndex + 0;
            _indexes[baseIndInds + 2] = baseVertIndex + 1;
            _indexes[baseIndInds + 3] = baseVertIndex + 3;
            _indexes[baseIndInds + 4] = baseVertIndex + 1;
            _indexes[baseIndInds + 5] = baseVertIndex + 2;
            _indexes[baseIndInds + 6] = baseVertIndex + 3;
            _indexes[baseIndInds + 7] = baseVertIndex + 2;
            _indexes[baseIndInds + 8] = baseVertIndex + 4;
            _indexes[baseIndInds + 9] = baseVertIndex + 3;
            _indexes[baseIndInds + 10] = baseVertIndex + 4;
            _indexes[baseIndInds + 11] = baseVertIndex + 5;
        }

        //gags

        for (int l = 0; l < _additionalSegCount; ++l)
        {
            Vector3 v1 = Vector3.zero;
            Vector3 v2 = Vector3.zero;
            Vector3 dir = Vector3.zero;

            // Cap 0 runs from half a width before the first point up to it, along the first
            // segment's direction. Cap 1 runs from the last point to half a width past it.
            switch (l)
            {
                case 0:
                    dir = (_shape[1] - _shape[0]).normalized;
                    v1 = _shape[0] - dir * _splineWidth * 0.5f;
                    v2 = _shape[0];
                    break;
                case 1:
                    dir = (_shape[_shapeLen - 1] - _shape[_shapeLen - 2]).normalized;
                    v1 = _shape[_shapeLen - 1];
                    v2 = _shape[_shapeLen - 1] + dir * _splineWidth * 0.5f;
                    break;
                default:
                    break;
            }

            Vector3 sideDirection = Vector3.Cross(dir, Vector3.up).normalized;
            // Cap elements are placed after the body's elements, starting at the inherited base
            // vertex and triangle counts.
            int baseVertIndex = _baseVertexCount + l * _singleElemVertCount;
            int baseIndInds = _baseTrianglesCount + l * _singleElemTrianglesCount * 3;

            _vertexes[baseVertIndex] = v2 - sideDirection * _splineWidth * 0.5f;
            _vertexes[baseVertIndex + 1] = v1 - sideDirection * _splineWidth * 0.5f;
            _vertexes[baseVertIndex + 2] = v1;
            _vertexes[baseVertIndex + 3] = v2;
            _vertexes[baseVertIndex + 4] = v1 + sideDirection * _splineWidth * 0.5f;
            _vertexes[baseVertIndex + 5] = v2 + sideDirection * _splineWidth * 0.5f;

            float defHeight = 0;

            for (int k = 0; k < _singleElemVertCount; ++k)
            {
                _vertexes[baseVertIndex + k].y = defHeight;
            }



            // Caps use the upper half of the texture: with the initial limits, V is 0.5, 0.75 and
            // 1 across the rows, and U runs from 0 to 0.5 for cap 0 and from 0.5 to 1 for cap 1.
            _uvs[baseVertIndex] = _uvOffset + new Vector2(0.5f + 0.5f * l, 0) + _uvBaseVerticalLimits;
            _uvs[baseVertIndex + 1] = _uvOffset + new Vector2(0.0f + 0.5f * l, 0) + _uvBaseVerticalLimits;
            _uvs[baseVertIndex + 2] = _uvOffset + new Vector2(0.0f + 0.5f * l, 0) + _uvBaseVerticalLimits + _uvBaseVerticalLimits * 0.5f;
            _uvs[baseVertIndex + 3] = _uvOffset + new Vector2(0.5f + 0.5f * l, 0) + _uvBaseVerticalLimits + _uvBaseVerticalLimits * 0.5f;
            _uvs[baseVertIndex + 4] = _uvOffset + new Vector2(0.0f + 0.5f * l, 0) + _uvBaseVerticalLimits + _uvBaseVerticalLimits;
            _uvs[baseVertIndex + 5] = _uvOffset + new Vector2(0.5f + 0.5f * l, 0) + _uvBaseVerticalLimits + _uvBaseVerticalLimits;

            // Same triangle fan as the body segments.
            _indexes[baseIndInds] = baseVertIndex + 3;
            _indexes[baseIndInds + 1] = baseVertIndex + 0;
            _indexes[baseIndInds + 2] = baseVertIndex + 1;
            _indexes[baseIndInds + 3] = baseVertIndex + 3;
            _indexes[baseIndInds + 4] = baseVertIndex + 1;
            _indexes[baseIndInds + 5] = baseVertIndex + 2;
            _indexes[baseIndInds + 6] = baseVertIndex + 3;
            _indexes[baseIndInds + 7] = baseVertIndex + 2;
            _indexes[baseIndInds + 8] = baseVertIndex + 4;
            _indexes[baseIndInds + 9] = baseVertIndex + 3;
            _indexes[baseIndInds + 10] = baseVertIndex + 4;
            _indexes[baseIndInds + 11] = baseVertIndex + 5;
        }

        // Clears the start flag, so the next calculation begins at U 0 unless SetUVStart is called
        // again.
        _nonZeroStart = false;
    }
}
