// Stand-in for the Unity engine (not Unity itself): box colliders only, with raycasts and sphere
// overlaps worked out in each box's own frame. Prefabs (assets) and inactive objects are not seen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Physics here tests BoxCollider only, so any other Collider type is never hit or overlapped,
    /// unlike Unity, where every collider shape takes part.
    /// </summary>
    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> Colliders(int layerMask)
        {
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) if ((layerMask & (1 << box.gameObject.layer)) != 0) yield return box;
        }

        // The nearest hit; as in Unity, a collider that holds the ray's origin is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider box in Colliders(layerMask))
            {
                Quaternion inverse = Quaternion.Inverse(box.transform.rotation);
                Vector3 o = box.transform.InverseTransformPoint(ray.origin) - box.center;
                Vector3 d = inverse * ray.direction;
                float enter = float.MinValue, exit = float.MaxValue;
                int axis = 0;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float half = box.size[i] / 2f;
                    if (Math.Abs(d[i]) < 1e-7f) { miss = Math.Abs(o[i]) > half; continue; }
                    float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; axis = i; }
                    exit = Math.Min(exit, t2);
                }
                if (miss || enter > exit || enter < 0f || enter > maxDistance || enter >= hitInfo.distance) continue;
                float sign = d[axis] > 0 ? -1f : 1f;
                Vector3 normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, normal = box.transform.rotation * normal, collider = box, distance = enter };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (BoxCollider box in Colliders(layerMask))
            {
                Vector3 p = box.transform.InverseTransformPoint(position) - box.center;
                Vector3 h = box.size / 2f;
                Vector3 outside = new Vector3(Math.Max(Math.Abs(p.x) - h.x, 0), Math.Max(Math.Abs(p.y) - h.y, 0), Math.Max(Math.Abs(p.z) - h.z, 0));
                if (outside.magnitude <= radius) found.Add(box);
            }
            return found.ToArray();
        }
    }
}
