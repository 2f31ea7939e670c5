/*
 * Holds one junction point of the drawing: its position, a visual object spawned from the DHPoint
 * resource under a given parent, and a list of (line ID, direction) pairs for the segments that
 * meet there. Lines can be recorded at construction or added later with AddLine. EqualsLine
 * resolves IDs to LineData through DataTools and compares their endpoints.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrawHome
{
    public struct PointLine
    {
        /// <summary>
        /// 线段ID
        /// </summary>
        public int Id;
        /// <summary>
        /// 离开点方向
        /// </summary>
        public int Direction;
        public PointLine(int id, int direction)
        {
            Id = id;
            Direction = direction;
        }
    }
    public class PointData
    {
        public Vector3 Position;
        public int Id;

        /// <summary>
        /// 与点相连的线段
        /// </summary>
        public List<PointLine> Lines = new List<PointLine>();
        Transform Parent;

        public GameObject PointGO;

        public PointData(Vector3 _position, Transform parent)
        {
            Position = _position;
            Parent = parent;
            CreatPoint();
        }
        public PointData(Vector3 _position, int id, int direction, Transform parent)
        {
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
        /// <summary>
        /// 创建点
        /// </summary>
        void CreatPoint()
        {
            // The point object is spawned and placed at Position; its instance ID becomes Id and
            // part of its name.
            PointGO = GameObject.Instantiate(Resources.Load("DHPoint")) as GameObject;
            PointGO.transform.SetParent(Parent);
            PointGO.transform.position = Position;
            Id = PointGO.GetInstanceID();
            PointGO.name = "Point-" + Id;
        }

        //向点中添加线数据
        public void AddLine(int id, int direction)
        {
            Lines.Add(new PointLine(id, direction));
        }

        //判断线是否连接此点
        public bool EqualsLine(List<LineData> DataLines, int id)
        {
            // Looks up the queried line and each connected line by ID, and returns true on the
            // first pair whose endpoints match in either order, even when their IDs differ.
            LineData data = DataTools.GetLineDataForId(DataLines, id);

            for (int i = 0; i < Lines.Count; i++)
            {
                LineData tData = DataTools.GetLineDataForId(DataLines, Lines[i].Id);
                if (LineData.Equals(tData, data))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            GameObject.Destroy(PointGO);
        }
    }
}
