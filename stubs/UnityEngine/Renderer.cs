// Stand-in for Unity's Renderer, MeshRenderer and SkinnedMeshRenderer: keep materials, shadow flags and meshes; draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _materials = new Material[0];
        private bool[] _owned = new bool[0]; // true where the slot holds this renderer's own copy

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool receiveShadows { get; set; } = true;
        public bool castShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { SetSlot0(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = value == null ? new Material[0] : (Material[])value.Clone();
                _owned = new bool[_materials.Length];
            }
        }

        // The first get copies the shared material for this renderer; later gets return that copy.
        public Material material
        {
            get { return _materials.Length > 0 ? Own(0) : null; }
            set { SetSlot0(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++) Own(i);
                return (Material[])_materials.Clone();
            }
        }

        private void SetSlot0(Material value)
        {
            if (_materials.Length == 0)
            {
                _materials = new Material[1];
                _owned = new bool[1];
            }
            _materials[0] = value;
            _owned[0] = false;
        }

        private Material Own(int i)
        {
            if (!_owned[i] && _materials[i] != null)
            {
                _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                _owned[i] = true;
            }
            return _materials[i];
        }

        // A clone shares the original's materials until it asks for its own copies.
        protected internal override void OnCloned()
        {
            base.OnCloned();
            _owned = new bool[_materials.Length];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        // Copies the current mesh data into the given mesh (no skinning: the pose is the mesh's own).
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) return;
            if (sharedMesh == null) mesh.Clear();
            else mesh.CopyFrom(sharedMesh);
        }
    }
}
