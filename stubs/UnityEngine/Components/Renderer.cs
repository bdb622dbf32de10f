// Stands in for the Unity engine's Renderer and MeshRenderer: keep their materials and enabled flag, draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Never changed in place (replaced on every change), so a shallow clone of the renderer is safe.
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                var copy = new Material[Math.Max(1, _materials.Length)];
                Array.Copy(_materials, copy, _materials.Length);
                copy[0] = value;
                _materials = copy;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        /// <summary>As in Unity, reading gives this renderer its own copy of the shared material on first use.</summary>
        public Material material
        {
            get { MakeOwn(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) MakeOwn(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        private void MakeOwn(int index)
        {
            if (index >= _materials.Length) return;
            Material m = _materials[index];
            if (m == null || m.instanceOwner == this) return;
            var copy = (Material[])_materials.Clone();
            copy[index] = new Material(m) { name = m.name + " (Instance)", instanceOwner = this };
            _materials = copy;
        }
    }

    public class MeshRenderer : Renderer { }
}
