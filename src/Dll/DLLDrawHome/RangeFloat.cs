/*
 * Serializable pair of float bounds, Min and Max, with their span.
 */
using UnityEngine;

namespace DrawHome
{
    [System.Serializable]
    public struct RangeFloat
    {
        public float Min;
        public float Max;
        public RangeFloat(float _min, float _max)
        {
            Min = _min;
            Max = _max;
        }
        /// <summary>
        /// Max minus Min; negative when Max is below Min.
        /// </summary>
        public float RangeLength
        {
            get
            {
                return Max - Min;
            }
        }
    }
}
