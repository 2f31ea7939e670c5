using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 点线信息结构体（仅用在点信息里）
/// </summary>
public struct PointLine
{
    /// <summary>
    /// 线的ID
    /// </summary>
    public int Id;

    /// <summary>
    /// 线出去或者响应方向（0：出去，1：响应）
    /// </summary>
    public int Direction;

    /// <summary>
    /// 方式
    /// </summary>
    /// <param name="id">线的ID</param>
    /// <param name="direction">方向</param>
    public PointLine(int id, int direction)
    {
        Id = id;
        Direction = direction;
    }
}

/// <summary>
/// 点布局位置信息
/// </summary>
public class PointData
{
    /// <summary>
    /// 点坐标
    /// </summary>
    public Vector3 Position;

    /// <summary>
    /// 点ID
    /// </summary>
    public int Id;

    //点父物体
    readonly Transform Parent;

    //点本体
    public GameObject PointGO;

    //点所在面方向
    public Vector3 Up;

    /// <summary>
    /// 经过该点的线集合，如果第一个线的反方向为响应，则表示该线末端点是这个点
    /// </summary>
    public List<PointLine> Lines = new List<PointLine>();

    /// <summary>
    /// 初始化点信息
    /// </summary>
    /// <param name="_position">点坐标</param>
    public PointData(Vector3 _position, Transform parent, Vector3 up)
    {
        Up = up;
        Position = _position;
        Parent = parent;
        CreatPoint();
    }

    /// <summary>
    /// 初始化点信息
    /// </summary>
    /// <param name="_position">点坐标</param>
    /// <param name="id">线的ID</param>
    /// <param name="direction">方向</param>
    public PointData(Vector3 _position, int id, int direction, Transform parent, Vector3 up)
    {
        Up = up;
        Position = _position;
        Lines.Add(new PointLine(id, direction));
        Parent = parent;
        CreatPoint();
    }

    public int LinesCount
    {
        get
        {
            return Lines.Count;
        }
    }

    private void CreatPoint()
    {
        // Needs a "Point" prefab under Resources with a MeshRenderer on it or on a child.
        PointGO = Object.Instantiate(Resources.Load("Point")) as GameObject;
        // SetParent keeps world orientation by default, and the position is set in world space
        // afterwards, so the parent alters neither.
        PointGO.transform.up = Up;
        PointGO.transform.SetParent(Parent);
        PointGO.transform.position = Position;
        // Id is the GameObject's instance ID, which is unique while the object exists.
        Id = PointGO.GetInstanceID();
        PointGO.name = "Point-" + Id.ToString();
        // Higher than the lines' sorting order of 1, so points draw over lines.
        PointGO.GetComponentInChildren<MeshRenderer>().sortingOrder = 2;
    }

    /// <summary>
    /// 增加线
    /// </summary>
    /// <param name="id"></param>
    /// <param name="direction">0:出线 1：进线 方式响应</param>
    public void AddLine(int id, int direction)
    {
        Lines.Add(new PointLine(id, direction));
    }

    public void RemoveLine(int id)
    {
        // Scans from the end and removes only the last entry with this id. If nothing matches, the
        // list is left unchanged.
        for (int i = Lines.Count - 1; i >= 0; i--)
        {
            if (Lines[i].Id == id)
            {
                Lines.RemoveAt(i);
                break;
            }
        }
    }

    public void Destroy()
    {
        Object.Destroy(PointGO);
    }
}
