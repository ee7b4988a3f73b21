// Stand-in for Unity's physics, plain: box, sphere, capsule and mesh colliders as world bounds
// (spheres exact), ray, line, sphere casts and overlaps with layer masks, trigger messages once per
// FixedUpdate (collision messages likewise for solid pairs), and Rigidbody.velocity moving its
// transform. No collision response, no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colliders and rigidbodies add themselves to static lists when constructed, and every query
    /// and step filters those lists through Candidates, which drops destroyed and prefab colliders
    /// and keeps live ones on the mask's layers. Casts test each candidate's box or sphere and sort
    /// the hits by distance. Simulate moves bodies first, takes each collider's bounds once, then
    /// compares the overlapping pairs with the last step's set to choose Enter, Stay or Exit.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        int mask;

        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Attackable"; names[9] = "AttackableNPC"; names[12] = "ImmortalShields"; names[20] = "Navigation"; names[21] = "ScriptEvents";
        }

        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        bool selfEnabled = true;
        public bool isTrigger;

        public Collider() { Physics.colliders.Add(this); }

        public bool enabled { get { return selfEnabled; } set { selfEnabled = value; } }
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }

        internal bool Live { get { return !destroyed && selfEnabled && owner != null && !owner.isAsset && owner.activeInHierarchy; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        internal virtual bool IsSphere { get { return false; } }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return LocalSize.x * 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }

        public Bounds bounds
        {
            get
            {
                if (IsSphere) { float r = WorldRadius; return new Bounds(WorldCenter, Vector3.one * 2f * r); }
                Vector3 half = Vector3.Scale(LocalSize * 0.5f, transform.lossyScale);
                Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, transform.rotation, Vector3.one);
                Vector3 ext = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    ext[i] = Mathf.Abs(rot[i, 0]) * Mathf.Abs(half.x) + Mathf.Abs(rot[i, 1]) * Mathf.Abs(half.y) + Mathf.Abs(rot[i, 2]) * Mathf.Abs(half.z);
                return new Bounds(WorldCenter, ext * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
        internal override bool IsSphere { get { return true; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Vector3 LocalCenter { get { return center; } }

        /// <summary>
        /// A capsule is bounded by a box here, so its rounded ends count as solid corners, unlike
        /// Unity's true capsule shape.
        /// </summary>
        internal override Vector3 LocalSize
        {
            get
            {
                Vector3 s = Vector3.one * radius * 2f;
                s[direction] = Mathf.Max(height, radius * 2f);
                return s;
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Vector3 LocalCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
        /// <summary>
        /// A mesh collider counts as its mesh's bounding box turned by the transform, whereas Unity
        /// tests the mesh itself.
        /// </summary>
        internal override Vector3 LocalSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.one; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        /// <summary>
        /// useGravity and drag are stored, but Simulate applies neither, unlike Unity;
        /// Physics.gravity is likewise never read.
        /// </summary>
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;

        public Rigidbody() { Physics.bodies.Add(this); }

        /// <summary>
        /// Unlike Unity, torque is divided by mass rather than by the inertia tensor and still acts
        /// on kinematic bodies; angularVelocity never turns the transform.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.fixedDeltaTime / Mathf.Max(mass, 1e-4f); }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = Mathf.Max(mass, 1e-4f);
            switch (mode)
            {
                case ForceMode.Force: velocity += force * Time.fixedDeltaTime / m; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit get: the other collider and where the two touch.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return hitCollider; } }
        public Rigidbody rigidbody { get { return hitCollider == null ? null : hitCollider.attachedRigidbody; } }
        public Transform transform
        {
            get { if (hitCollider == null) return null; Rigidbody rb = rigidbody; return rb != null ? rb.transform : hitCollider.transform; }
        }
    }

    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static int passes;

        internal static void Reset() { colliders.Clear(); bodies.Clear(); touching.Clear(); }

        static IEnumerable<Collider> Candidates(int mask)
        {
            colliders.RemoveAll(c => c.destroyed || c.owner != null && c.owner.isAsset); // a prefab's colliders never take part
            return colliders.Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0).ToArray();
        }

        // ---- rays --------------------------------------------------------------------------------

        static bool Cast(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float t;
            Vector3 normal;
            if (c.IsSphere)
            {
                if (!RaySphere(origin, dir, c.WorldCenter, c.WorldRadius + radius, out t, out normal)) return false;
            }
            else
            {
                Bounds b = c.bounds;
                b.Expand(radius * 2f);
                if (!RayBox(origin, dir, b, out t, out normal)) return false;
            }
            if (t > maxDistance) return false;
            hit.hitCollider = c;
            hit.distance = t;
            hit.point = origin + dir * t - normal * radius;
            hit.normal = normal;
            return true;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 center, float r, out float t, out Vector3 normal)
        {
            t = 0f; normal = -d;
            Vector3 m = o - center;
            float c = Vector3.Dot(m, m) - r * r;
            // An origin inside the sphere gives a hit at distance 0 with the normal facing back
            // along the ray, whereas Unity's Raycast does not report a collider that contains its
            // origin.
            if (c <= 0f) return true;
            float b = Vector3.Dot(m, d);
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            normal = (o + d * t - center).normalized;
            return true;
        }

        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            t = 0f; normal = -d;
            // As with spheres, an origin inside the box is a hit at distance 0 here, where Unity's
            // Raycast would miss it.
            if (b.Contains(o)) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            normal = Vector3.zero;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(mask))
            {
                RaycastHit hit;
                if (Cast(c, origin, dir, radius, maxDistance, out hit)) hits.Add(hit);
            }
            // Hits come back nearest first, so Raycast takes the closest; Unity does not promise
            // an order from its cast-all and NonAlloc calls.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = CastAll(origin, direction, 0f, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(CastAll(origin, direction, 0f, maxDistance, layerMask), results);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, direction, radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(CastAll(origin, direction, radius, maxDistance, layerMask), results);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask), results);
        }

        static int Fill<T>(T[] found, T[] results)
        {
            int n = Mathf.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        // ---- overlaps ----------------------------------------------------------------------------

        static bool Overlaps(Collider c, Vector3 center, float radius)
        {
            if (c.IsSphere) return (c.WorldCenter - center).sqrMagnitude <= Sq(c.WorldRadius + radius);
            return (c.bounds.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        static float Sq(float x) { return x * x; }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Candidates(layerMask).Where(c => Overlaps(c, position, radius)).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            return Fill(OverlapSphere(position, radius, layerMask), results);
        }

        /// <summary>Whether two colliders overlap, given their bounds (a sphere's bounds hold its centre and radius).</summary>
        static bool Overlaps(Collider a, Bounds boxA, Collider b, Bounds boxB)
        {
            if (a.IsSphere && b.IsSphere) return (boxA.center - boxB.center).sqrMagnitude <= Sq(boxA.extents.x + boxB.extents.x);
            if (a.IsSphere) return (boxB.ClosestPoint(boxA.center) - boxA.center).sqrMagnitude <= Sq(boxA.extents.x);
            if (b.IsSphere) return (boxA.ClosestPoint(boxB.center) - boxB.center).sqrMagnitude <= Sq(boxB.extents.x);
            return boxA.Intersects(boxB);
        }

        // ---- the step ----------------------------------------------------------------------------

        /// <summary>Moves the bodies by their velocity, then sends the trigger messages of the step.</summary>
        internal static void Simulate()
        {
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy && !rb.gameObject.isAsset && rb.velocity != Vector3.zero)
                {
                    Vector3 step = rb.velocity * Time.fixedDeltaTime;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) step.x = 0f;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) step.y = 0f;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) step.z = 0f;
                    rb.transform.position += step;
                }

            // Each collider's body and bounds are taken once a step, before the pairs are tried.
            Collider[] live = Candidates(AllLayers).ToArray();
            var body = new Rigidbody[live.Length];
            var box = new Bounds[live.Length];
            Transform.frozen = ++passes;
            for (int i = 0; i < live.Length; i++) { body[i] = live[i].attachedRigidbody; box[i] = live[i].bounds; }
            Transform.frozen = 0;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                if (body[i] == null) continue;
                for (int j = 0; j < live.Length; j++)
                {
                    if (i == j || body[j] == body[i]) continue;
                    Collider a = live[i], b = live[j];
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (now.Contains(pair) || !Overlaps(a, box[i], b, box[j])) continue;
                    now.Add(pair);
                }
            }
            foreach (var pair in now)
                SendPair(touching.Contains(pair) ? "Stay" : "Enter", pair);
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
                if (pair.Item1 && pair.Item2) SendPair("Exit", pair);
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendPair(string phase, (Collider, Collider) pair)
        {
            Send(pair.Item1, phase, pair.Item2);
            if (pair.Item1 && pair.Item2) Send(pair.Item2, phase, pair.Item1);
        }

        static void Send(Collider self, string phase, Collider other)
        {
            object argument = other;
            string message = "OnTrigger" + phase;
            // Collision messages go to any non-trigger pair that has a body, kinematic or not, and
            // carry one contact taken from the other collider's bounds; Unity sends them only when
            // a non-kinematic Rigidbody is involved and reports real contacts.
            if (!self.isTrigger && !other.isTrigger)
            {
                Vector3 point = other.bounds.ClosestPoint(self.WorldCenter);
                argument = new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = (self.WorldCenter - point).normalized } } };
                message = "OnCollision" + phase;
            }
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Messages.Send(mb, message, argument);
        }
    }
}
