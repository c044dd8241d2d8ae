// A stand-in for Unity's physics: colliders in world space from their transforms, rigidbodies, and scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public LayerMask excludeLayers { get; set; }

        // The nearest point of the collider to p (p itself when inside).
        public virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
        internal virtual Vector3 Centre => transform.position;

        internal float Distance(Vector3 p) => (p - ClosestPoint(p)).magnitude;

        // The distance to the collider is convex along a ray: find its least value, then the first point that touches.
        internal bool Raycast(Vector3 origin, Vector3 dir, float max, out RaycastHit hit)
        {
            hit = default;
            const float eps = 1e-4f;
            if (Distance(origin) <= eps) return false;
            float lo = 0, hi = max;
            for (int i = 0; i < 60; i++)
            {
                float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
                if (Distance(origin + dir * a) <= Distance(origin + dir * b)) hi = b; else lo = a;
            }
            float tMin = (lo + hi) / 2;
            if (Distance(origin + dir * tMin) > eps) return false;
            lo = 0; hi = tMin;
            for (int i = 0; i < 40; i++)
            {
                float m = (lo + hi) / 2;
                if (Distance(origin + dir * m) <= eps) hi = m; else lo = m;
            }
            Vector3 before = origin + dir * lo;
            hit = new RaycastHit { collider = this, point = origin + dir * hi, distance = hi, normal = (before - ClosestPoint(before)).normalized };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Centre => transform.TransformPoint(center);
        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - Centre);
            Vector3 c = new Vector3(Mathf.Clamp(local.x, -Mathf.Abs(h.x), Mathf.Abs(h.x)), Mathf.Clamp(local.y, -Mathf.Abs(h.y), Mathf.Abs(h.y)), Mathf.Clamp(local.z, -Mathf.Abs(h.z), Mathf.Abs(h.z)));
            return Centre + transform.rotation * c;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Centre => transform.TransformPoint(center);
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - Centre;
            return d.magnitude <= WorldRadius ? p : Centre + d.normalized * WorldRadius;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;
        internal override Vector3 Centre => transform.TransformPoint(center);
        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 s = transform.lossyScale;
            float along = Mathf.Abs(s[direction]);
            float r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            Vector3 axis = Vector3.zero;
            axis[direction] = 1;
            axis = transform.rotation * axis;
            float half = Mathf.Max(0, height * along / 2 - r);
            Vector3 q = Centre + axis * Mathf.Clamp(Vector3.Dot(p - Centre, axis), -half, half);
            Vector3 d = p - q;
            return d.magnitude <= r ? p : q + d.normalized * r;
        }
    }


    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public LayerMask excludeLayers { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity += mode switch
            {
                ForceMode.Force => force * dt,
                ForceMode.Acceleration => force * dt,
                ForceMode.Impulse => force,
                _ => force,
            };
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q) =>
            Engine.Live.Where(g => g.activeInHierarchy && (mask & 1 << g.layer) != 0)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = direction.normalized;
            float max = Mathf.Min(maxDistance, 10000);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, q))
                if (c.Raycast(origin, dir, max, out RaycastHit hit)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance, layerMask, q).FirstOrDefault();
            return hitInfo.collider != null;
        }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out _, (end - start).magnitude, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, q).Where(c => c.Distance(position) <= radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask, q);
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            bool Inside(Vector3 p)
            {
                Vector3 l = Quaternion.Inverse(orientation) * (p - center);
                return Mathf.Abs(l.x) <= halfExtents.x && Mathf.Abs(l.y) <= halfExtents.y && Mathf.Abs(l.z) <= halfExtents.z;
            }
            return Colliders(layerMask, q).Where(c => Inside(c.ClosestPoint(center))).ToArray();
        }

        internal static void Step() { }
    }
}
