// Stand-in for Unity's Mesh, MeshFilter and CombineInstance: mesh data kept in arrays, normals and combines computed, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];
        private Vector3[] _normals = new Vector3[0];

        // Like Unity, the arrays go in and out as copies.
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                int[] tris = value == null ? new int[0] : value;
                foreach (int index in tris)
                {
                    if (index < 0 || index >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                _triangles = (int[])tris.Clone();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int vertexCount { get { return _vertices.Length; } }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _uv = new Vector2[0];
            _triangles = new int[0];
            _normals = new Vector3[0];
        }

        // Each vertex gets the normalized sum of the (area-weighted) normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var sums = new Vector3[_vertices.Length];
            for (int t = 0; t + 2 < _triangles.Length; t += 3)
            {
                int a = _triangles[t], b = _triangles[t + 1], c = _triangles[t + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            _normals = sums;
        }

        // Replaces this mesh with all the given meshes one after another, placed by their matrices when useMatrices.
        // There are no submeshes here, so mergeSubMeshes changes nothing.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var norms = new List<Vector3>();
            var tris = new List<int>();
            bool anyUv = false, allNormals = true;

            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                anyUv |= m._uv.Length > 0;
                allNormals &= m._normals.Length == m._vertices.Length;
            }

            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int start = verts.Count;
                Matrix4x4 matrix = ci.transform;
                for (int i = 0; i < m._vertices.Length; i++)
                {
                    verts.Add(useMatrices ? matrix.MultiplyPoint3x4(m._vertices[i]) : m._vertices[i]);
                    if (anyUv) uvs.Add(i < m._uv.Length ? m._uv[i] : Vector2.zero);
                    if (allNormals) norms.Add(useMatrices ? matrix.MultiplyVector(m._normals[i]).normalized : m._normals[i]);
                }
                foreach (int index in m._triangles) tris.Add(start + index);
            }

            _vertices = verts.ToArray();
            _uv = uvs.ToArray();
            _normals = allNormals ? norms.ToArray() : new Vector3[0];
            _triangles = tris.ToArray();
        }

        internal void CopyFrom(Mesh source)
        {
            _vertices = (Vector3[])source._vertices.Clone();
            _uv = (Vector2[])source._uv.Clone();
            _triangles = (int[])source._triangles.Clone();
            _normals = (Vector3[])source._normals.Clone();
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;
        private bool _owned; // true when _mesh is this filter's own mesh

        public Mesh sharedMesh
        {
            get { return _mesh; }
            set { _mesh = value; _owned = false; }
        }

        // The first get copies the shared mesh for this filter (or makes an empty one); a set gives the filter that mesh as its own.
        public Mesh mesh
        {
            get
            {
                if (!_owned || _mesh == null)
                {
                    var copy = new Mesh();
                    if (_mesh != null)
                    {
                        copy.CopyFrom(_mesh);
                        copy.name = _mesh.name + " Instance";
                    }
                    _mesh = copy;
                    _owned = true;
                }
                return _mesh;
            }
            set { _mesh = value; _owned = true; }
        }

        // A clone shares the original's mesh until it asks for its own copy.
        protected internal override void OnCloned()
        {
            base.OnCloned();
            _owned = false;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
