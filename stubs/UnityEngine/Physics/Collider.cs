// Stand-in for Unity's UnityEngine.Collider, BoxCollider and MeshCollider (engine not available here).
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Bounds bounds { get; }

        // A hit on this collider within maxDistance; rays starting inside a collider do not hit it, as in Unity.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // Cast in the collider's local space: a local point o + t*d maps to the world point at distance t.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            hitInfo = new RaycastHit();
            if (!LocalRaycast(o, d, maxDistance, ref hitInfo)) return false;
            hitInfo.m_Collider = this;
            hitInfo.point = ray.GetPoint(hitInfo.distance);
            return true;
        }

        internal abstract bool LocalRaycast(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit);

        // World normal of the local plane spanned by a and b, facing against the ray.
        internal Vector3 WorldNormal(Vector3 p, Vector3 a, Vector3 b, Vector3 localDir)
        {
            Vector3 wp = transform.TransformPoint(p);
            Vector3 n = Vector3.Cross(transform.TransformPoint(p + a) - wp, transform.TransformPoint(p + b) - wp).normalized;
            Vector3 wd = transform.TransformPoint(p + localDir) - wp;
            return Vector3.Dot(n, wd) > 0f ? -n : n;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return Physics.WorldBounds(transform, new Bounds(center, size)); } }

        internal override bool LocalRaycast(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Bounds box = new Bounds(center, size);
            Vector3 lo = box.min, hi = box.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
            }
            if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            Vector3 p = o + d * tmin;
            Vector3 a = Vector3.zero, b = Vector3.zero;
            a[(axis + 1) % 3] = 1f;
            b[(axis + 2) % 3] = 1f;
            hit.distance = tmin;
            hit.normal = WorldNormal(p, a, b, d);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        // Until given one, it uses the mesh of the object's MeshFilter, as Unity does when the collider is added.
        public Mesh sharedMesh
        {
            get
            {
                if (!m_MeshSet)
                {
                    MeshFilter f = GetComponent<MeshFilter>();
                    if (f != null) return f.sharedMesh;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_MeshSet = true; }
        }

        public override Bounds bounds
        {
            get
            {
                Mesh m = sharedMesh;
                return m != null ? Physics.WorldBounds(transform, m.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }

        // Front faces only (Unity's winding: the face whose cross(b-a, c-a) points against the ray).
        internal override bool LocalRaycast(Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Mesh m = sharedMesh;
            if (m == null) return false;
            Vector3[] v = m.RawVertices;
            int[] tri = m.RawTriangles;
            Vector2[] uv = m.RawUV;
            float best = maxDistance;
            int bestTri = -1;
            float bu = 0f, bv = 0f;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                // det > 0 means the face's normal cross(e1, e2) points against the ray
                if (det < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 tv = o - a;
                float u = Vector3.Dot(tv, pv) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 qv = Vector3.Cross(tv, e1);
                float w = Vector3.Dot(d, qv) * inv;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, qv) * inv;
                if (t < 0f || t > best) continue;
                best = t; bestTri = i; bu = u; bv = w;
            }
            if (bestTri < 0) return false;
            int ia = tri[bestTri], ib = tri[bestTri + 1], ic = tri[bestTri + 2];
            hit.distance = best;
            if (uv.Length == v.Length)
                hit.textureCoord = uv[ia] * (1f - bu - bv) + uv[ib] * bu + uv[ic] * bv;
            hit.normal = WorldNormal(v[ia], v[ib] - v[ia], v[ic] - v[ia], d);
            return true;
        }
    }
}
