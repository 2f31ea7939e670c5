using System.Collections.Generic;
using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 墙线围成的房间地面
    /// </summary>
    public class FloorData
    {
        public GameObject FloorGO;
        public List<Vector3> Vertices;

        public FloorData(List<Vector3> vertices, Transform parent, Material material) : this(vertices, parent, material, null)
        {
        }

        /// <param name="id">恢复方案时沿用的名称后缀("-id")</param>
        public FloorData(List<Vector3> vertices, Transform parent, Material material, string id)
        {
            Vertices = vertices;
            FloorGO = new GameObject();
            FloorGO.transform.SetParent(parent, false);
            FloorGO.name = "Floor" + (id ?? "-" + FloorGO.GetInstanceID());
            FloorGO.layer = LayerMask.NameToLayer("House");
            FloorGO.tag = "floor";

            Vector3[] local = new Vector3[vertices.Count];
            Vector2[] uv = new Vector2[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                local[i] = FloorGO.transform.InverseTransformPoint(vertices[i]);
                uv[i] = new Vector2(vertices[i].x, vertices[i].z);
            }
            Mesh mesh = new Mesh();
            mesh.vertices = local;
            mesh.uv = uv;
            mesh.triangles = Triangulate(vertices);
            mesh.RecalculateNormals();
            FloorGO.AddComponent<MeshFilter>().mesh = mesh;
            FloorGO.AddComponent<MeshRenderer>().material = material;
            FloorGO.AddComponent<MeshCollider>().sharedMesh = mesh;
        }

        /// <summary>
        /// 耳切法三角化(俯视XZ平面),三角面朝上
        /// </summary>
        public static int[] Triangulate(List<Vector3> points)
        {
            List<int> index = new List<int>();
            float area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Vector3 a = points[i], b = points[(i + 1) % points.Count];
                area += a.x * b.z - b.x * a.z;
            }
            for (int i = 0; i < points.Count; i++)
            {
                index.Add(area > 0 ? i : points.Count - 1 - i);   //统一为逆时针(x右z上)
            }

            List<int> triangles = new List<int>();
            int guard = index.Count * index.Count;
            while (index.Count > 2 && guard-- > 0)
            {
                bool cut = false;
                for (int i = 0; i < index.Count && !cut; i++)
                {
                    int p = index[(i + index.Count - 1) % index.Count], c = index[i], n = index[(i + 1) % index.Count];
                    float cross = Cross(points[p], points[c], points[n]);
                    if (Mathf.Abs(cross) < 1e-6f)
                    {
                        index.RemoveAt(i);   //共线点不构成三角形
                        cut = true;
                    }
                    else if (cross > 0 && !ContainsOther(points, index, p, c, n))
                    {
                        triangles.Add(p);
                        triangles.Add(n);
                        triangles.Add(c);
                        index.RemoveAt(i);
                        cut = true;
                    }
                }
                if (!cut) break;
            }
            return triangles.ToArray();
        }

        static float Cross(Vector3 a, Vector3 b, Vector3 c)
        {
            return (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
        }

        static bool ContainsOther(List<Vector3> points, List<int> index, int p, int c, int n)
        {
            for (int k = 0; k < index.Count; k++)
            {
                int j = index[k];
                if (j == p || j == c || j == n) continue;
                Vector3 v = points[j];
                if (Cross(points[p], points[c], v) >= 0 && Cross(points[c], points[n], v) >= 0 && Cross(points[n], points[p], v) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void Destroy()
        {
            GameObject.Destroy(FloorGO);
        }

        public string GetXMLString()
        {
            string xmlString = "<floor name='" + FloorGO.name + "'";
            for (int i = 0; i < Vertices.Count; i++)
            {
                xmlString += " vertices" + i + "='" + Vertices[i].ToString("0.000000") + "'";
            }
            xmlString += " />";
            return xmlString;
        }
    }
}
