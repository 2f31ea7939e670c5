using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 由墙线生成的一面墙(四个顶点的面)
    /// </summary>
    public class WallData
    {
        public enum WallType
        {
            Block,   //墙顶和墙端,不可铺贴
            Editor   //墙面,可铺贴
        }

        public GameObject WallGO;

        /// <param name="vertices">世界坐标的四个顶点,按面朝外的顺序</param>
        public WallData(Vector3[] vertices, Material material, WallType type, Transform parent)
        {
            WallGO = new GameObject();
            WallGO.transform.SetParent(parent, false);
            WallGO.name = type + "Wall-" + WallGO.GetInstanceID();

            //面内的uv按米计算,贴图按实际尺寸平铺
            Vector3 u = (vertices[3] - vertices[0]).normalized;
            Vector3 side = vertices[1] - vertices[0];
            Vector3 v = (side - u * Vector3.Dot(side, u)).normalized;
            Vector3[] local = new Vector3[4];
            Vector2[] uv = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                local[i] = WallGO.transform.InverseTransformPoint(vertices[i]);
                uv[i] = new Vector2(Vector3.Dot(vertices[i] - vertices[0], u), Vector3.Dot(vertices[i] - vertices[0], v));
            }

            Mesh mesh = new Mesh();
            mesh.vertices = local;
            mesh.uv = uv;
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateNormals();
            WallGO.AddComponent<MeshFilter>().mesh = mesh;
            WallGO.AddComponent<MeshRenderer>().material = material;

            if (type == WallType.Editor)
            {
                WallGO.layer = LayerMask.NameToLayer("House");
                WallGO.tag = "wall";
                WallGO.AddComponent<MeshCollider>().sharedMesh = mesh;
            }
        }
    }
}
