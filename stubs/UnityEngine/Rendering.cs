// Stand-in for UnityEngine's MeshRenderer and Material (the engine can't be had here): no
// rendering, the colours set are kept so that a run can read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MeshRenderer : Component
    {
        private Material _material;

        /// <summary>
        /// Each renderer gets its own material on first use, as Unity's material property does.
        /// </summary>
        public Material material => _material ??= new Material();
    }

    public class Material
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => _colors[name] = value;

        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
    }
}
