using System.Collections.Generic;
using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 户型绘制的点线数据查找
    /// </summary>
    public static class DataTools
    {
        /// <summary>
        /// 通过点物体获取点数据
        /// </summary>
        public static PointData GetPointDataForPoints(this List<PointData> target, GameObject Point)
        {
            for (int i = 0; i < target.Count; i++)
            {
                if (target[i].PointGO == Point)
                {
                    return target[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 通过位置获取点数据
        /// </summary>
        public static PointData GetPointDataForPoints(this List<PointData> target, Vector3 Point)
        {
            for (int i = 0; i < target.Count; i++)
            {
                if (target[i].Position == Point)
                {
                    return target[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 将交于一点的线按离开该点的方向顺时针排序(俯视)
        /// </summary>
        public static List<LineData> SortingLine(this List<LineData> Lines)
        {
            Lines.Sort((a, b) => Angle(b).CompareTo(Angle(a)));
            return Lines;
        }

        static float Angle(LineData line)
        {
            Vector3 dir = line.IsReverse ? -line.Direction : line.Direction;
            return (float)System.Math.Atan2(dir.z, dir.x);
        }

        /// <summary>
        /// 通过Id获取线
        /// </summary>
        public static LineData GetLineDataForId(this List<LineData> Lines, int Id)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Id == Id)
                {
                    return Lines[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 通过gameObject获取线
        /// </summary>
        public static LineData GetLineDataForGO(this List<LineData> Lines, GameObject LineGO)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].LineGO == LineGO)
                {
                    return Lines[i];
                }
            }
            return null;
        }
    }
}
