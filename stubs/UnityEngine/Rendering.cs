// Stand-in for the Unity engine (not Unity itself): rendering data only — materials hold their
// colours by property name and meshes their vertices. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }
        public Color GetColor(string name) => colors.TryGetValue(name, out Color color) ? color : default;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];
        public Material material { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }

        // A copied renderer gets its own copies of its materials.
        internal override void OnCopied()
        {
            for (int i = 0; i < materials.Length; i++) materials[i] = new Material(materials[i]);
        }
    }

    public class MeshRenderer : Renderer
    {
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];

        // Joins the vertices of every instance that has a mesh, moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var all = new List<Vector3>();
            foreach (CombineInstance instance in combine)
            {
                if (instance.mesh == null) continue;
                foreach (Vector3 v in instance.mesh.vertices) all.Add(instance.transform.MultiplyPoint3x4(v));
            }
            vertices = all.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }
}
