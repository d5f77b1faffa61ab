// Stand-in for Unity's UnityEngine.Physics and colliders: rays against the axis-aligned world boxes of
// active, enabled BoxColliders (rotation is not taken into account).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        // Every box the ray enters within maxDistance, nearest first; a ray starting inside a box misses it.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled)
                {
                    continue;
                }
                Vector3 c = box.transform.TransformPoint(box.center);
                Vector3 s = Vector3.Scale(box.size, box.transform.lossyScale);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = Axis(ray.origin, i), d = Axis(ray.direction, i), h = Math.Abs(Axis(s, i)) * 0.5f;
                    float lo = Axis(c, i) - h, hi = Axis(c, i) + h;
                    if (Math.Abs(d) < 1e-7f)
                    {
                        if (o < lo || o > hi)
                        {
                            far = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near >= 0f && near <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = box, point = ray.origin + ray.direction * near, distance = near });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }
}
