using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 屏幕上的辅助对齐线(像素坐标)
    /// </summary>
    public class GLLineData
    {
        public Vector3 StartPosition;
        public Vector3 EndPosition;

        public GLLineData(Vector3 _start, Vector3 _end)
        {
            StartPosition = _start;
            EndPosition = _end;
        }

        public float Length
        {
            get
            {
                return Vector3.Distance(StartPosition, EndPosition);
            }
        }

        /// <summary>
        /// 两条辅助线是否交叉(不平行)
        /// </summary>
        public static bool CheckCrose(GLLineData a, GLLineData b)
        {
            return LineData.CheckCrose(a.StartPosition, a.EndPosition, b.StartPosition, b.EndPosition);
        }

        /// <summary>
        /// 返回较长的辅助线
        /// </summary>
        public static GLLineData MaxLenght(GLLineData a, GLLineData b)
        {
            return a.Length >= b.Length ? a : b;
        }
    }
}
