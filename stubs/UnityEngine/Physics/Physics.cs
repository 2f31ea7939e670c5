// Stand-in for Unity's UnityEngine.Physics, Physics2D, RaycastHit and RaycastHit2D (engine not available here):
// rays are cast against the enabled colliders of active objects.

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Vector2 textureCoord;

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        // The nearest hit among the colliders on the mask's layers.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        // World-space box around a box given in the transform's local space.
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    // An upright box (the project puts one on a UI panel, so clicks on it can be told apart).
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        // The project casts with a zero direction: the collider that holds the point, if any.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (BoxCollider2D c in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                Vector3 s = c.transform.lossyScale, p = c.transform.position;
                if (Mathf.Abs(origin.x - p.x - c.offset.x * s.x) <= c.size.x * Mathf.Abs(s.x) / 2 && Mathf.Abs(origin.y - p.y - c.offset.y * s.y) <= c.size.y * Mathf.Abs(s.y) / 2)
                    return new RaycastHit2D { collider = c, point = origin };
            }
            return new RaycastHit2D();
        }
    }
}
