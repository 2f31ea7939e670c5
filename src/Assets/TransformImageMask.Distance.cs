using UnityEngine;

public partial class TransformImageMask
{
    /// <summary>
    /// 点到直线(经过a,b)的距离, direction为从点指向直线的单位垂直方向
    /// </summary>
    float GetPointDistanceToLine(Vector2 point, Vector2 a, Vector2 b, out Vector2 direction)
    {
        Vector2 ab = b - a;
        if (ab.sqrMagnitude < 1e-8f)
        {
            direction = (a - point).normalized;
            return Vector2.Distance(point, a);
        }
        Vector2 foot = a + ab * (Vector2.Dot(point - a, ab) / ab.sqrMagnitude);
        Vector2 toLine = foot - point;
        float distance = toLine.magnitude;
        direction = distance > 1e-6f ? toLine / distance : new Vector2(-ab.y, ab.x).normalized;
        return distance;
    }
}
