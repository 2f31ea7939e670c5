using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 线点数据
/// </summary>
public static class DataTools
{
    #region 线数据
    /// <summary>
    /// 获取线数据
    /// </summary>
    /// <param name="Name"></param>
    public static PointData GetPointDataForPoints(this List<PointData> target, GameObject Point)
    {
        // Returns the first match, or null when no point uses that object.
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
    /// 是否存在这个点
    /// </summary>
    /// <param name="target"></param>
    /// <param name="Point"></param>
    /// <returns></returns>
    public static bool ExitPoints(this List<PointData> target, Vector3 Point)
    {
        for (int i = 0; i < target.Count; i++)
        {
            // Unity's Vector3 == is approximate, so points within about 1e-5 of each other count
            // as the same position.
            if (target[i].Position == Point)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    ///  获取线数据
    /// </summary>
    /// <param name="Name"></param>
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
    /// 排序线
    /// </summary>
    /// <param name="Lines"></param>
    public static List<LineData> SortingLine(this List<LineData> Lines, Transform planeTransform)
    {
        // Sorts the list in place by exchange and returns the same list. Directions are taken in
        // the plane's local space, flipped when IsReverse, and their y part is ignored.
        for (int i = 0; i < Lines.Count - 1; i++)
        {
            for (int j = i + 1; j < Lines.Count; j++)
            {
                Vector3 tempA = planeTransform.InverseTransformDirection(Lines[i].Direction);
                Vector3 tempB = planeTransform.InverseTransformDirection(Lines[j].Direction);
                float x1 = Lines[i].IsReverse ? -tempA.x : tempA.x;
                float x2 = Lines[j].IsReverse ? -tempB.x : tempB.x;
                float z1 = Lines[i].IsReverse ? -tempA.z : tempA.z;
                float z2 = Lines[j].IsReverse ? -tempB.z : tempB.z;
                // With x on the same side, the larger slope z/x goes first. For example, (1, 1)
                // has slope 1 and (1, 2) has slope 2, so (1, 2) is swapped ahead.
                if (x1 * x2 > 0)
                {
                    // x1 and x2 are both nonzero here, so the slopes never divide by zero.
                    float k1 = z1 / x1;
                    float k2 = z2 / x2;
                    if (k2 > k1)
                    {
                        LineData temp = Lines[i];
                        Lines[i] = Lines[j];
                        Lines[j] = temp;
                    }
                }
                else if (x1 * x2 == 0)
                {
                    if (x1 == 0 && x2 != 0)
                    {
                        if (z1 < 0)
                        {
                            if (x2 > x1)
                            {
                                LineData temp = Lines[i];
                                Lines[i] = Lines[j];
                                Lines[j] = temp;
                            }
                        }
                    }
                    else if (x2 == 0 && x1 != 0)
                    {
                        if (z2 > 0)
                        {
                            LineData temp = Lines[i];
                            Lines[i] = Lines[j];
                            Lines[j] = temp;
                        }
                        else
                        {
                            if (x2 > x1)
                            {
                                LineData temp = Lines[i];
                                Lines[i] = Lines[j];
                                Lines[j] = temp;
                            }
                        }
                    }
                    else if (x1 == 0 && x2 == 0)
                    {
                        if (z2 > 0 && z1 < 0)
                        {
                            LineData temp = Lines[i];
                            Lines[i] = Lines[j];
                            Lines[j] = temp;
                        }
                    }
                }
                else if (x1 < x2)
                {
                    LineData temp = Lines[i];
                    Lines[i] = Lines[j];
                    Lines[j] = temp;
                }
            }
        }

        return Lines;
    }
    #endregion

    #region 已有线属性
    /// <summary>
    /// 通过Id获取线
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static LineData GetLineDataForId(this List<LineData> Lines,int Id)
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
    /// <param name="id"></param>
    /// <returns></returns>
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
    #endregion


    /// <summary>
    /// 通过名称判断是否有这个波导线
    /// </summary>
    /// <param name="BodaxianList"></param>
    /// <param name="Name"></param>
    /// <returns></returns>
    public static bool ExistsName(this List<BodaxianData> BodaxianList, string Name)
    {
        for (int i = 0; i < BodaxianList.Count; i++)
        {
            // Names are compared exactly and case-sensitively.
            if(BodaxianList[i].Name == Name)
            {
                return true;
            }
        }

        return false;
    }
}
