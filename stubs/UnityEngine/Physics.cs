// Plain stand-in for the Unity engine: bodies that move by force, gravity and drag, and colliders as
// world boxes that send trigger and collision messages. A moving body's solid box is pushed out of
// the solid boxes that no moving body carries, in the x-y plane the game plays in, and loses the
// velocity that points into them; moving bodies pass through each other. No spin. A frozen z stays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] internal Vector3 force;

        public void AddForce(Vector3 f) => force += f;
        /// <summary>
        /// The position is ignored, so the force only moves the body and adds no spin; Unity would
        /// also apply torque.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 position) => force += f;
    }

    [Flags]
    public enum RigidbodyConstraints { FreezePositionZ = 8 }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal virtual Bounds WorldBounds => BoxOf(new Bounds(Vector3.zero, Vector3.one));

        protected Bounds BoxOf(Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(transform.TransformPoint(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
            return Bounds.FromPoints(corners);
        }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds => BoxOf(new Bounds(center, size));
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Bounds WorldBounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position, Vector3.one * 2 * r);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds WorldBounds => sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : BoxOf(sharedMesh.bounds);
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        static List<Collider> Colliders() =>
            EngineHost.objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();

        internal static void Step(float dt)
        {
            foreach (var go in EngineHost.objects.ToList())
            {
                var rb = go.GetComponent<Rigidbody>();
                if (rb == null || go.isAsset || !go.activeInHierarchy) continue;
                if (!rb.isKinematic)
                {
                    Vector3 a = rb.force / Math.Max(rb.mass, 1e-7f) + (rb.useGravity ? gravity : Vector3.zero);
                    rb.velocity = (rb.velocity + a * dt) * (1f / (1f + rb.drag * dt));
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0;
                    go.transform.position += rb.velocity * dt;
                }
                rb.force = Vector3.zero;
            }

            var all = Colliders();
            var boxes = all.Select(c => c.WorldBounds).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var events = new List<(Collider, Collider, string)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    now.Add((a, b));
                    bool before = touching.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Only entry is reported for triggers, with no stay or exit message.
                        // Unlike Unity, a trigger fires even when neither collider has a
                        // Rigidbody.
                        if (!before) events.Add((a, b, "OnTriggerEnter"));
                    }
                    else if (Moving(a) || Moving(b))
                        events.Add((a, b, before ? "OnCollisionStay" : "OnCollisionEnter"));
                }
            touching = now;
            Separate(all, boxes);
            foreach (var (a, b, message) in events)
            {
                bool trigger = message == "OnTriggerEnter";
                if (a.destroyed || b.destroyed) continue;
                EngineHost.SendTo(a.gameObject, message, trigger ? b : new Collision { collider = b });
                if (a.destroyed || b.destroyed) continue;
                EngineHost.SendTo(b.gameObject, message, trigger ? a : new Collision { collider = a });
            }
        }

        /// <summary>Pushes each moving solid collider out of the still solid ones along the axis of least overlap.</summary>
        static void Separate(List<Collider> all, List<Bounds> boxes)
        {
            for (int i = 0; i < all.Count; i++)
            {
                Collider c = all[i];
                if (c.isTrigger || !Moving(c)) continue;
                var rb = c.attachedRigidbody;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider o = all[j];
                    Bounds a = boxes[i], b = boxes[j];
                    if (o.isTrigger || !a.Intersects(b) || Moving(o) || ignored[c.gameObject.layer, o.gameObject.layer]) continue;
                    float left = a.max.x - b.min.x, right = b.max.x - a.min.x, down = a.max.y - b.min.y, up = b.max.y - a.min.y;
                    float dx = left < right ? -left : right, dy = down < up ? -down : up;
                    Vector3 v = rb.velocity;
                    if (Math.Abs(dx) < Math.Abs(dy))
                    {
                        rb.transform.position += new Vector3(dx, 0, 0);
                        if (v.x * dx < 0) v.x = 0;
                    }
                    else
                    {
                        rb.transform.position += new Vector3(0, dy, 0);
                        if (v.y * dy < 0) v.y = 0;
                    }
                    rb.velocity = v;
                    boxes[i] = c.WorldBounds;
                }
            }
        }

        static bool Moving(Collider c)
        {
            var rb = c.attachedRigidbody;
            return rb != null && !rb.isKinematic;
        }

        /// <summary>
        /// Each collider is tested as its world axis-aligned box, here and in CheckBox and
        /// OverlapSphere below, so spheres and meshes count as their boxes, where Unity uses their
        /// true shapes.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.WorldBounds;
                if (b.Contains(ray.origin) || !Enter(ray, b, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return best < float.MaxValue;
        }

        static bool Enter(Ray ray, Bounds b, out float dist)
        {
            float tMin = 0, tMax = float.MaxValue;
            dist = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            dist = tMin;
            return true;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents) =>
            Colliders().Any(c => c.WorldBounds.Intersects(new Bounds(center, halfExtents * 2)));

        public static bool CheckSphere(Vector3 position, float radius) => OverlapSphere(position, radius).Length > 0;

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => c.WorldBounds.SqrDistance(position) <= radius * radius).ToArray();
    }
}
