// Stand-in for the Dest.Math library's Polygon2 (a 2D polygon), only what the code calls.
using UnityEngine;

namespace Dest.Math
{
    public class Polygon2
    {
        readonly Vector2[] vertices;

        public Polygon2(Vector2[] vertices) { this.vertices = vertices; }

        // Whether a point lies inside a simple (not self-crossing) polygon, by counting edge crossings of a ray.
        public bool ContainsSimple(Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++)
            {
                Vector2 a = vertices[i], b = vertices[j];
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }
}
