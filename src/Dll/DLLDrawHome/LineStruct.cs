/*
 * Plain value pair holding a segment's start and end points.
 */
using UnityEngine;

namespace DrawHome
{
    public struct LineStruct
    {
        public Vector3 Start;
        public Vector3 End;
        public LineStruct(Vector3 _start, Vector3 _end)
        {
            Start = _start;
            End = _end;
        }
    }
}
