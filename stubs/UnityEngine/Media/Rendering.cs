// Stands in for Unity's rendering objects: Renderer, MeshRenderer, LineRenderer, MeshFilter, Mesh, Material, Shader, Sprite, Light; they keep values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        /// <summary>
        /// A blank Material is made on first read here; Unity returns the renderer's own copy of
        /// its shared material.
        /// </summary>
        public Material material { get => _material ? _material : _material = new Material(); set => _material = value; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];
        public int positionCount { get => _positions.Length; set => System.Array.Resize(ref _positions, value); }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        /// <summary>
        /// Likewise a blank Mesh, not Unity's copy of sharedMesh.
        /// </summary>
        public Mesh mesh { get => _mesh ? _mesh : _mesh = new Mesh(); set => _mesh = value; }
    }

    public sealed class Mesh : Object { }
    public sealed class Shader : Object { }
    public sealed class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        Shader _shader;
        public Shader shader { get => _shader; set => _shader = value; }
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetFloat(string name, float value) => _values[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_ST"] = value;
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
