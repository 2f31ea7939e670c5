/*
 * Builds and maintains a flat mesh strip for one segment as a child GameObject on the "Line"
 * layer, with mouse highlighting through SelectableGO. The constructor stores endpoints, width,
 * parent and up vector, then CreatLine adds the components and calls CalculateVertices, which
 * centres the object on the segment with local x along it. The corners p0–p3 and the edge centres
 * c0/c1 live in that local frame. Callers may edit them and call ChangeVertices, or restore them
 * with ResetPosition or ResetPointVertices, and UpdateLine turns them into the mesh.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// 线数据
/// </summary>
public class LineData
{
    //线起点坐标
    public Vector3 StartPoint;
    //线末端坐标
    public Vector3 EndPoint;
    //线本体
    public GameObject LineGO;
    //线Id
    public int Id;
    //方向
    public Vector3 Direction;

    //线父物体
    readonly Transform Parent;
    //反转
    public bool IsReverse = false;

    /// <summary>
    /// Corners in local space, 0.01 above the plane: p0 and p1 sit at the start end (x = -Length/2)
    /// on the -z and +z sides, and p2 and p3 sit at the far end on +z and -z.
    /// </summary>
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    /// <summary>
    /// Centres of the start and end edges (z = 0); c0 becomes vertex 0, the hub that every triangle
    /// shares.
    /// </summary>
    public Vector3 c0;
    public Vector3 c1;

    Vector3[] m_vertices; // 顶点数组
    /// <summary>
    /// Four triangles fanned from vertex 0 over the ring c0, p1, p2, c1, p3, p0 that UpdateLine
    /// builds.
    /// </summary>
    readonly int[] m_triangles = { 0, 1, 2, 0, 2, 3 ,0, 3,4,0, 4,5 }; // 顶点索引
    readonly Vector2 verticalLineSize = new Vector2(0.02f, 0.3f);

    float Width;
    float Length;
    public Vector3 Up;

    /// <summary>
    /// 使用材质生成线
    /// </summary>
    /// <param name="_start">线起点</param>
    /// <param name="_end">线终点</param>
    /// <param name="_material">素材</param>
    /// <param name="_width">宽度</param>
    public LineData(Vector3 _start, Vector3 _end, Material _material, float _width, Transform parent, Vector3 up)
    {
        // These are stored before CreatLine because CalculateVertices, reached from it, reads Up
        // and Parent.
        Up = up;
        StartPoint = _start;
        EndPoint = _end;
        Width = _width;
        Parent = parent;
        CreatLine(_start, _end, _material, _width);
    }

    private void CreatLine(Vector3 startPoint, Vector3 endPoint, Material material, float width)
    {
        LineGO = new GameObject
        {
            layer = LayerMask.NameToLayer("Line")
        };
        LineGO.transform.SetParent(Parent);
        Id = LineGO.GetInstanceID();
        LineGO.name = "Line" + Id.ToString();
        LineGO.AddComponent<MeshRenderer>().material = material;
        LineGO.GetComponent<MeshRenderer>().sortingOrder = 1;
        LineGO.AddComponent<MeshFilter>();
        LineGO.AddComponent<SelectableGO>().Reset(LineGO.GetComponent<MeshRenderer>());
        LineGO.GetComponent<SelectableGO>().HighLightColor = new Color(0, 78 / 255f, 161 / 255f, 1);
        LineGO.GetComponent<SelectableGO>().NormalColor = material.color;
        // This must follow the AddComponent above, since UpdateSelect fetches SelectableGO with
        // GetComponent.
        UpdateSelect(false);
        CalculateVertices(startPoint, endPoint, width);
        UpdateLine();
    }

    public void ChangeVertices()
    {
        if (LineGO != null)
        {
            UpdateLine();
        }
    }

    /// <summary>
    /// Restores one corner, named "P0" to "P3" (case-sensitive), to its default from the current
    /// Length and Width. Other names do nothing, c0/c1 are untouched, and the mesh is not rebuilt
    /// until UpdateLine or ChangeVertices runs.
    /// </summary>
    public void ResetPosition(string pointName)
    {
        switch (pointName)
        {
            case "P0":
                p0 = -Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * 0.01f;
                break;

            case "P1":
                p1 = -Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * 0.01f;
                break;
            case "P2":
                p2 = Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * 0.01f;
                break;
            case "P3":
                p3 = Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * 0.01f;
                break;
            default:
                break;
        }
    }

    public void ResetPointVertices(Vector3 position)
    {
        // object.Equals boxes the vectors and uses Vector3.Equals, an exact component match,
        // unlike the tolerant == operator. If StartPoint equals EndPoint, only the start edge is
        // reset.
        if (object.Equals(position, StartPoint))
        {
            p0 = -Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * 0.01f;
            p1 = -Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * 0.01f;
            c0 = -Vector3.right * 0.5f * Length  + Vector3.up * 0.01f;
            UpdateLine();
        }
        else if (object.Equals(position, EndPoint))
        {
            p2 = Vector3.right * 0.5f * Length + Vector3.forward * Width / 2 + Vector3.up * 0.01f;
            p3 = Vector3.right * 0.5f * Length - Vector3.forward * Width / 2 + Vector3.up * 0.01f;
            c1 = Vector3.right * 0.5f * Length + Vector3.up * 0.01f;
            UpdateLine();
        }
    }

    public Vector3 GetPointWorldSpace(Vector3 p)
    {
        return LineGO.transform.TransformPoint(p);
    }

    public Vector3 GetPointLocalSpace(Vector3 p)
    {
        return LineGO.transform.InverseTransformPoint(p);
    }

    public void CalculateVertices(Vector3 startPoint, Vector3 endPoint, float width)
    {
        if (LineGO != null)
        {
            // Setting up first replaces the previous rotation, so the twist added below is applied
            // fresh on each call instead of stacking.
            LineGO.transform.up = Up;
            StartPoint = startPoint;
            EndPoint = endPoint;
            Direction = (endPoint - startPoint).normalized;
            Length = Vector3.Distance(endPoint, startPoint);//尺寸只改变x轴大小，不缩小位置
            Vector3 position = startPoint + Direction * 0.5f * Length;//位置移动到中点
            LineGO.transform.position = position;
            Vector3 dir = LineGO.transform.InverseTransformDirection(Direction);
            LineGO.transform.rotation *= Quaternion.FromToRotation(Vector3.right, dir);
            // Example: start (0,0,0), end (4,0,0), width 1 and Up (0,1,0) give Length 4 and
            // position (2,0,0), so p0 = (-2,0.01,-0.5), p2 = (2,0.01,0.5) and c0 = (-2,0.01,0).
            p0 = -Vector3.right * 0.5f * Length - Vector3.forward * width / 2 + Vector3.up * 0.01f;
            p1 = -Vector3.right * 0.5f * Length + Vector3.forward * width / 2 + Vector3.up * 0.01f;
            p2 = Vector3.right * 0.5f * Length + Vector3.forward * width / 2 + Vector3.up * 0.01f;
            p3 = Vector3.right * 0.5f * Length - Vector3.forward * width / 2 + Vector3.up * 0.01f;

            c0 = -Vector3.right * 0.5f * Length  + Vector3.up * 0.01f;
            c1 = Vector3.right * 0.5f * Length + Vector3.up * 0.01f;

            UpdateLine();
        }
    }

    public void UpdateLine()
    {
        if (LineGO != null)
        {
            // A zero-length line puts both centres at (0,0.01,0), and the mesh already on the
            // filter is left as it is.
            if (c0 == c1) return;
            m_vertices = new Vector3[]{
            c0, p1,p2,c1,p3,p0
        };
            Mesh mesh = LineGO.GetComponent<MeshFilter>().sharedMesh;
            if (mesh == null) mesh = new Mesh();
            // u = x + Length/2 runs from 0 at the start edge to Length at the far edge, so UVs
            // follow local units. v is Width on the +z corners, 0 on the -z corners and Width/2 +
            // z at the centres. Example: Length 4 and Width 1 give p1 (0,1) and c1 (4,0.5).
            Vector2[] uv = new Vector2[]{
            new Vector2(m_vertices[0].x+0.5f*Length, Width/2+m_vertices[0].z), new Vector2(m_vertices[1].x+Length*0.5f, Width), new Vector2(m_vertices[2].x+Length*0.5f, Width),
             new Vector2(m_vertices[3].x+Length*0.5f, Width/2+m_vertices[3].z), new Vector2(m_vertices[4].x+Length*0.5f,0),new Vector2(m_vertices[5].x+Length*0.5f,0)
        };
            mesh.Clear();
            mesh.vertices = m_vertices;
            mesh.uv = uv;
            mesh.triangles = m_triangles;
            LineGO.GetComponent<MeshFilter>().mesh = mesh;
        }
    }

    /// <summary>
    /// Treats both pairs as infinite lines in the XZ plane, ignoring y, which is copied from a1 or
    /// b1. Returns false with OutPoint zero when both lines run parallel to z or their slopes
    /// match.
    /// </summary>
    public static bool IntersectionPoint(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out Vector3 OutPoint)
    {
        if (Mathf.Approximately(a1.x, a2.x))
        {
            if (Mathf.Approximately(b1.x, b2.x))
            {
                OutPoint = Vector3.zero;
                return false;
            }
            // Line a is parallel to z, so the crossing has x = a1.x and z from b's line. Example:
            // a (1,0,0)-(1,0,5) and b (0,0,0)-(2,0,2) give (1,0,1).
            OutPoint.x = a1.x;
            OutPoint.z = (OutPoint.x - b1.x) * (b2.z - b1.z) / (b2.x - b1.x) + b1.z;
            OutPoint.y = a1.y;
            return true;
        }

        if (Mathf.Approximately(b1.x, b2.x))
        {
            if (Mathf.Approximately(a1.x, a2.x))
            {
                OutPoint = Vector3.zero;
                return false;
            }
            OutPoint.x = b1.x;
            OutPoint.z = (OutPoint.x - a1.x) * (a2.z - a1.z) / (a2.x - a1.x) + a1.z;
            OutPoint.y = b1.y;
            return true;
        }

        float l_K4 = (a1.z - a2.z) / (a1.x - a2.x);
        float l_K5 = (b1.z - b2.z) / (b1.x - b2.x);

        if (Mathf.Approximately(l_K4, l_K5))
        {
            OutPoint = Vector3.zero;
            return false;
        }
        // Solves a1.z + K4(x - a1.x) = b1.z + K5(x - b1.x). Example: a (0,0,0)-(2,0,2) has K4 = 1
        // and b (0,0,2)-(2,0,0) has K5 = -1, giving x = 2/2 = 1 and z = 1.
        OutPoint.x = (l_K4 * a1.x - l_K5 * b1.x + b1.z - a1.z) / (l_K4 - l_K5);
        OutPoint.z = a1.z + (OutPoint.x - a1.x) * l_K4;
        OutPoint.y = a1.y;
        return true;
    }

    /// <summary>
    /// Runs the same tests on (x, y) and returns true whenever the two infinite lines are not
    /// parallel. It does not check whether the crossing lies inside either segment.
    /// </summary>
    public static bool CheckCrose(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        if (Mathf.Approximately(a1.x, a2.x))
        {
            if (Mathf.Approximately(b1.x, b2.x))
            {
                return false;
            }
            return true;
        }

        if (Mathf.Approximately(b1.x, b2.x))
        {
            if (Mathf.Approximately(a1.x, a2.x))
            {
                return false;
            }
            return true;
        }

        float l_K4 = (a1.y - a2.y) / (a1.x - a2.x);
        float l_K5 = (b1.y - b2.y) / (b1.x - b2.x);

        if (Mathf.Approximately(l_K4, l_K5))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 比较两条线是否相等（可以反向）
    /// </summary>
    /// <param name="data1"></param>
    /// <param name="data2"></param>
    /// <returns></returns>
    public static bool Equals(LineData data1, LineData data2)
    {
        if ((data1.StartPoint == data2.StartPoint && data1.EndPoint == data2.EndPoint) || (data1.StartPoint == data2.EndPoint && data1.EndPoint == data2.StartPoint))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unity removes the object at the end of the frame; after that, the LineGO null checks in
    /// ChangeVertices, CalculateVertices and UpdateLine make those calls do nothing.
    /// </summary>
    public void Destroy()
    {
        UnityEngine.GameObject.Destroy(LineGO);
    }

    public void UpdateSelect(bool enable){
        
        LineGO.GetComponent<SelectableGO>().Enable = enable;
        
    }
}
