// Stand-in for UnityEngine's renderers and meshes (engine module, see README): Renderer,
// MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, TrailRenderer, LineRenderer, MeshFilter,
// Mesh, CombineInstance, and UnityEngine.Rendering.ShadowCastingMode. Nothing is drawn; they keep
// their values. A renderer is "visible" while it is enabled on an active object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity sets isVisible only while some camera, scene view included, renders this renderer.
        /// This stub derives it from enabled and the object being active, so culled or off-screen
        /// renderers still read true.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get => m_Shared.Length > 0 ? m_Shared[0] : null;
            set { if (m_Shared.Length == 0) m_Shared = new Material[1]; else m_Shared = (Material[])m_Shared.Clone(); m_Shared[0] = value; instanced = false; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Shared.Clone(); set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }

        /// <summary>The renderer's own copies of its materials, made on first use, as in the engine.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Shared = m_Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])m_Shared.Clone();
            }
            set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); instanced = true; }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; instanced = true; }
        }

        /// <summary>World bounds of the object's mesh, or a unit cube through its transform when it has none.</summary>
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                return mesh != null && mesh.vertexCount > 0
                    ? Bounds.FromLocalBox(transform, mesh.bounds.center, mesh.bounds.size)
                    : Bounds.FromLocalBox(transform, Vector3.zero, Vector3.one);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool emitting { get; set; } = true;
        /// <summary>
        /// Empty body: this stub keeps no trail points, while Unity's Clear removes every point of
        /// the trail.
        /// </summary>
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount { get => points.Length; set => System.Array.Resize(ref points, value); }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions) { int n = System.Math.Min(positions.Length, points.Length); System.Array.Copy(points, positions, n); return n; }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }

        /// <summary>The filter's own copy of its mesh, made on first use, as in the engine.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced && m_Mesh != null) { m_Mesh = m_Mesh.Copy(); m_Mesh.name += " Instance"; }
                if (m_Mesh == null) m_Mesh = new Mesh();
                instanced = true;
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }
        /// <summary>Host: a blank mesh.</summary>
        public Mesh(string name) { this.name = name; }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        /// <summary>
        /// Unity recalculates the bounds when triangles are assigned, but this setter leaves bounds
        /// as they were. Here only the vertices setter, RecalculateBounds and CombineMeshes update
        /// them.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public void Clear() { m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0]; bounds = default; }

        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Per-vertex normals: the sum of the faces around each vertex, normalised.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>All instances' vertices moved by their matrices into this one mesh.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // This stub ignores mergeSubMeshes and each instance's subMeshIndex, and it leaves the
            // mesh's own colors untouched. Unity can keep submeshes apart and carries the
            // instances' vertex colors into the result.
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int start = verts.Count;
                foreach (Vector3 v in ci.mesh.m_Vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                foreach (Vector3 v in ci.mesh.m_Normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(v).normalized : v);
                uvs.AddRange(ci.mesh.m_Uv);
                foreach (int t in ci.mesh.m_Triangles) tris.Add(start + t);
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            m_Uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            m_Triangles = tris.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var m = new Mesh(name) { m_Vertices = m_Vertices, m_Normals = m_Normals, m_Uv = m_Uv, m_Colors = m_Colors, m_Triangles = m_Triangles, bounds = bounds };
            return m;
        }
    }
}
