// Stand-in for Unity's UnityEngine.Mesh, MeshFilter and CombineInstance (engine not available here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Mesh() { name = ""; }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_Vertices = m_Vertices; m.m_Normals = m_Normals; m.m_UV = m_UV;
            m.m_Triangles = m_Triangles; m.m_Bounds = m_Bounds;
            return m;
        }

        // Arrays are copied in and out, as in Unity.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = Copy(value);
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Mesh.triangles is out of bounds. The supplied triangle indices refer to out of bounds vertices."); return; }
                m_Triangles = t;
                RecalculateBounds();
            }
        }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        internal Vector3[] RawVertices { get { return m_Vertices; } }
        internal int[] RawTriangles { get { return m_Triangles; } }
        internal Vector2[] RawUV { get { return m_UV; } }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0];
            m_Triangles = new int[0]; m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int start = v.Count;
                foreach (Vector3 p in m.m_Vertices) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    n.Add(i < m.m_Normals.Length ? (useMatrices ? ci.transform.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]) : Vector3.zero);
                    uv.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
                }
                foreach (int i in m.m_Triangles) t.Add(start + i);
            }
            m_Vertices = v.ToArray(); m_Normals = n.ToArray(); m_UV = uv.ToArray();
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        // Which filter a mesh was made for: `mesh` copies a mesh this filter does not own, as Unity does.
        static readonly ConditionalWeakTable<Mesh, MeshFilter> owners = new ConditionalWeakTable<Mesh, MeshFilter>();

        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh mesh
        {
            get
            {
                MeshFilter owner;
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (owners.TryGetValue(m_Mesh, out owner) && owner == (object)this) return m_Mesh;
                else { m_Mesh = m_Mesh.Copy(); m_Mesh.name += " Instance"; }
                owners.AddOrUpdate(m_Mesh, this);
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null) owners.AddOrUpdate(value, this);
            }
        }
    }
}
