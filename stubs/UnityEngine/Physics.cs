// Stand-in for the Unity engine: colliders, Rigidbody (simple gravity, kept out of solid colliders), Physics queries, trigger and
// collision messages, layers and the layer collision matrix. Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
        public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average, bounceCombine = PhysicMaterialCombine.Average;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    // Layers: Unity's built-in ones and the game's user layers from 8 on.
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            // Layer names are fixed here. In Unity they come from the project's Tags and Layers
            // settings, so a layer added or renamed there is unknown to NameToLayer and GetMask in
            // this stub.
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            string[] user = { "Person", "Player", "Exit", "PlayerBlocker", "AudioZones", "BraceTarget" };
            for (int i = 0; i < user.Length; i++) names[8 + i] = user[i];
        }
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int m) { return new LayerMask { mask = m }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return hitCollider; } }
        public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
        // As in Unity: the transform of the hit rigidbody if there is one, else of the collider.
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : hitCollider != null ? hitCollider.transform : null; } }
    }

    public class Collision
    {
        internal Collider other;
        public Collider collider { get { return other; } }
        public Rigidbody rigidbody { get { return other != null ? other.attachedRigidbody : null; } }
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : other != null ? other.transform : null; } }
        public GameObject gameObject { get { var t = transform; return t != null ? t.gameObject : null; } }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public bool detectCollisions = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        /// <summary>
        /// The physics step here moves bodies by velocity and gravity only, so drag, angularDrag
        /// and angularVelocity have no effect. Unity applies drag and turns bodies by their
        /// angularVelocity.
        /// </summary>
        public float mass = 1f, drag, angularDrag = 0.05f;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// MovePosition and MoveRotation move the transform at once. Unity applies them during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // Velocity changes at once, scaled by Time.deltaTime. Unity gathers forces and applies
            // them over its fixed timestep in the physics step.
            float m = Mathf.Max(1e-6f, mass), dt = Time.deltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / m); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public abstract class Collider : Component
    {
        PhysicMaterial shared, instance;
        public bool enabled = true;
        public bool isTrigger;
        public float contactOffset = 0.01f;

        public PhysicMaterial sharedMaterial { get { return instance ?? shared; } set { shared = value; instance = null; } }
        // As in Unity, reading material gives this collider its own copy of the shared one.
        public PhysicMaterial material
        {
            get
            {
                if (instance == null)
                {
                    var s = shared ?? new PhysicMaterial("Default");
                    instance = new PhysicMaterial(s.name + " (Instance)") { dynamicFriction = s.dynamicFriction, staticFriction = s.staticFriction, bounciness = s.bounciness, frictionCombine = s.frictionCombine, bounceCombine = s.bounceCombine };
                }
                return instance;
            }
            set { instance = value; }
        }
        protected internal override void OnCloned(Object source) { base.OnCloned(source); instance = null; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }
        // World-space axis-aligned bounds of the shape.
        public abstract Bounds bounds { get; }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        // Entry distance of a ray (dir normalized) into the shape grown by inflate; false if it starts inside
        // (inside = true then) or misses.
        internal abstract bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal, out bool inside);
        // Closest point of the shape to p (p itself when inside).
        internal abstract Vector3 Closest(Vector3 p);
        internal bool Overlaps(Vector3 center, float radius) { return (Closest(center) - center).sqrMagnitude <= radius * radius; }
        // For the round shapes: the segment and radius they sweep.
        internal virtual bool Segment(out Vector3 p0, out Vector3 p1, out float r) { p0 = p1 = Vector3.zero; r = 0f; return false; }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
        internal static float MaxComponent(Vector3 v) { return Mathf.Max(v.x, Mathf.Max(v.y, v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The bounds are computed from the transform even while the collider is disabled or its
        /// object is inactive, and the round colliders' bounds are too. Unity returns empty bounds
        /// in those cases.
        /// </summary>
        public override Bounds bounds { get { return Renderer.WorldBox(transform, center, size); } }

        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal, out bool inside)
        {
            distance = 0f; normal = Vector3.zero; inside = false;
            var t = transform;
            Vector3 s = Abs(t.lossyScale);
            Vector3 grow = new Vector3(Div(inflate, s.x), Div(inflate, s.y), Div(inflate, s.z));
            Vector3 lo = center - size * 0.5f - grow, hi = center + size * 0.5f + grow;
            Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + dir) - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float sg = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmax < tmin) return false;
            }
            if (tmax < 0f) return false;
            if (tmin < 0f || axis < 0) { inside = true; return false; }
            distance = tmin;
            Vector3 n = Vector3.zero; n[axis] = sign;
            normal = t.TransformDirection(n).normalized;
            return true;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            var t = transform;
            Vector3 l = t.InverseTransformPoint(p), lo = center - size * 0.5f, hi = center + size * 0.5f;
            Vector3 c = new Vector3(Mathf.Clamp(l.x, lo.x, hi.x), Mathf.Clamp(l.y, lo.y, hi.y), Mathf.Clamp(l.z, lo.z, hi.z));
            return c == l ? p : t.TransformPoint(c);
        }
        static float Div(float a, float b) { return b < 1e-9f ? 0f : a / b; }
    }

    // The round shapes, a segment swept by a radius: CapsuleCollider, and SphereCollider as a segment of length 0.
    internal static class Round
    {
        internal static Bounds Box(Vector3 p0, Vector3 p1, float r)
        {
            var b = new Bounds(p0, Vector3.zero);
            b.Encapsulate(p1);
            b.Expand(2f * r);
            return b;
        }
        internal static Vector3 Closest(Vector3 p, Vector3 p0, Vector3 p1, float r)
        {
            Vector3 s = Geo.ClosestOnSegment(p, p0, p1), v = p - s;
            float m = v.magnitude;
            return m <= r ? p : s + v * (r / m);
        }
        internal static bool Cast(Vector3 p0, Vector3 p1, float r, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out bool inside)
        {
            distance = 0f; normal = Vector3.zero;
            inside = (origin - Geo.ClosestOnSegment(origin, p0, p1)).sqrMagnitude <= r * r;
            if (inside) return false;
            float best = Mathf.Min(Geo.RaySphere(origin, dir, p0, r), Geo.RaySphere(origin, dir, p1, r));
            Vector3 ba = p1 - p0, oa = origin - p0;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa);
            float a = baba - bard * bard;
            if (baba > 1e-12f && a > 1e-9f)
            {
                float b = baba * Vector3.Dot(oa, dir) - baoa * bard, c = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float h = b * b - a * c;
                if (h >= 0f)
                {
                    float t = (-b - Mathf.Sqrt(h)) / a, y = baoa + t * bard;
                    if (t >= 0f && y >= 0f && y <= baba) best = Mathf.Min(best, t);
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            Vector3 q = origin + dir * best;
            normal = (q - Geo.ClosestOnSegment(q, p0, p1)).normalized;
            return true;
        }
    }

    // A sphere or capsule: the points within r of a segment.
    public abstract class RoundCollider : Collider
    {
        public override Bounds bounds { get { Segment(out var p0, out var p1, out var r); return Round.Box(p0, p1, r); } }
        internal override Vector3 Closest(Vector3 p) { Segment(out var p0, out var p1, out var r); return Round.Closest(p, p0, p1, r); }
        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal, out bool inside)
        {
            Segment(out var p0, out var p1, out var r);
            return Round.Cast(p0, p1, r + inflate, origin, dir, out distance, out normal, out inside);
        }
    }

    public class SphereCollider : RoundCollider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override bool Segment(out Vector3 p0, out Vector3 p1, out float r)
        {
            p0 = p1 = transform.TransformPoint(center);
            r = radius * MaxComponent(Abs(transform.lossyScale));
            return true;
        }
    }

    public class CapsuleCollider : RoundCollider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;  // 0 X, 1 Y, 2 Z axis
        internal override bool Segment(out Vector3 p0, out Vector3 p1, out float r)
        {
            var t = transform;
            Vector3 s = Abs(t.lossyScale), axis = Vector3.zero;
            int d = Mathf.Clamp(direction, 0, 2);
            axis[d] = 1f;
            float along = s[d], across = Mathf.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            r = radius * across;
            float half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 c = t.TransformPoint(center), w = t.TransformDirection(axis).normalized;
            p0 = c - w * half; p1 = c + w * half;
            return true;
        }
    }

    internal static class Geo
    {
        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            if (l < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
        // Entry distance of a ray from outside into a sphere, +inf if none.
        internal static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return float.PositiveInfinity;
            float t = -b - Mathf.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }
        // Closest points of two segments (Ericson, Real-Time Collision Detection 5.1.9).
        internal static float SegmentSegmentSqr(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-12f && e <= 1e-12f) return r.sqrMagnitude;
            if (a <= 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).sqrMagnitude;
        }
        // Whether two colliders' shapes overlap: exact for round pairs, alternating projections for a round
        // shape and a box, the world bounds for two boxes.
        internal static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            if (!ba.Intersects(bb)) return false;
            bool ra = a.Segment(out var a0, out var a1, out var ar), rb = b.Segment(out var b0, out var b1, out var br);
            if (ra && rb) return SegmentSegmentSqr(a0, a1, b0, b1) <= (ar + br) * (ar + br);
            // Two boxes count as overlapping whenever their world axis-aligned bounds do. Rotated
            // boxes can therefore report a contact that Unity, which tests the boxes themselves,
            // would not.
            if (!ra && !rb) return true;
            float r = ra ? ar : br;
            Nearest(ra ? a0 : b0, ra ? a1 : b1, ra ? b : a, out var s, out var q);
            return (q - s).sqrMagnitude <= r * r;
        }
        // Nearest points, by alternating projections, of a segment (s, on it) and another collider's core (q: on its
        // segment for a round shape, in the box for a box).
        internal static void Nearest(Vector3 p0, Vector3 p1, Collider other, out Vector3 s, out Vector3 q)
        {
            bool round = other.Segment(out var o0, out var o1, out _);
            s = ClosestOnSegment(other.transform.position, p0, p1); q = s;
            for (int i = 0; i < 6; i++) { q = round ? ClosestOnSegment(s, o0, o1) : other.Closest(s); s = ClosestOnSegment(q, p0, p1); }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        // The layer collision matrix, a project setting: pairs of layers whose colliders neither meet nor touch. Queries ignore it.
        static readonly int[] ignoredLayers = new int[32];
        /// <summary>
        /// The matrix is cleared each time PhysicsSystem registers, so every pair of layers meets
        /// until IgnoreLayerCollision is called. In Unity the matrix starts from the project's
        /// Physics settings.
        /// </summary>
        internal static void ResetLayerCollisions() { Array.Clear(ignoredLayers, 0, 32); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredLayers[layer1] & (1 << layer2)) != 0; }

        static bool HitsTriggers(QueryTriggerInteraction q) { return q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers); }
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = HitsTriggers(q);
            return Colliders().Where(c => (triggers || !c.isTrigger) && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        // The enabled colliders on active objects. The list of scene colliders is gathered again each frame and
        // whenever the number of scene objects changes; enabled, active and the shapes are read at each call.
        static List<Collider> all = new List<Collider>();
        static (int frame, int objects) allKey = (-1, -1);
        internal static void ForgetColliders() { all = new List<Collider>(); allKey = (-1, -1); }
        internal static IEnumerable<Collider> Colliders()
        {
            int count = 0;
            foreach (var go in Engine.SceneObjects()) count++;
            if (allKey != (Time.frameCount, count))
            {
                all = Engine.SceneObjects().SelectMany(g => g.GetComponents<Collider>()).ToList();
                allKey = (Time.frameCount, count);
            }
            return all.Where(c => c.enabled && Object.IsAlive(c) && c.gameObject.activeInHierarchy);
        }
        static List<RaycastHit> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool reportStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-9f) return hits;
            Vector3 dir = direction / len;
            foreach (var c in Candidates(layerMask, q))
            {
                if (c.Cast(origin, dir, radius, out float dist, out Vector3 n, out bool inside))
                {
                    if (dist <= maxDistance) hits.Add(new RaycastHit { hitCollider = c, distance = dist, normal = n, point = origin + dir * dist - n * radius });
                }
                else if (inside && reportStartOverlaps)
                    hits.Add(new RaycastHit { hitCollider = c, distance = 0f, normal = -dir, point = Vector3.zero });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // Rays do not hit colliders they start inside, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false).Count > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }
        // Colliders the sphere overlaps at the start are reported with distance 0 and point zero, as Unity documents.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c => c.Overlaps(position, radius)).ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Any(c => c.Overlaps(position, radius));
        }
    }

    // Each frame, before Start and Update: gravity for non-kinematic bodies, their separation from solid colliders, then
    // contacts. Unity's rules: a trigger message needs a Rigidbody (kinematic or not) on one of the two; a collision message
    // needs two solid colliders and a non-kinematic Rigidbody on one. Colliders of one Rigidbody do not meet, nor do those
    // of layers that the collision matrix keeps apart. Messages go to each collider's object and to its Rigidbody's object
    // when that differs, with the other collider (or a Collision) as argument.
    // As in Unity, no Exit is sent when a collider is disabled, deactivated or destroyed.
    internal static class PhysicsSystem
    {
        const float RestTolerance = 0.05f;
        sealed class Entry { public Collider c; public Bounds b; public Rigidbody rb; }
        static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();

        internal static void Register() { contacts = new Dictionary<(int, int), (Collider, Collider, bool)>(); Physics.ForgetColliders(); Physics.ResetLayerCollisions(); Engine.AddSystem(-100, Step); }

        static void Step()
        {
            // Physics steps once per frame by Time.deltaTime here. Unity runs its physics step on
            // the fixed timestep, which may run several times in a frame or not at all.
            float dt = Time.deltaTime;
            if (dt > 0f) { Gravity(dt); Separate(); }
            var entries = Physics.Colliders()
                .Select(c => new Entry { c = c, b = c.bounds, rb = c.attachedRigidbody }).OrderBy(e => e.b.min.x).ToList();
            var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < entries.Count; i++)
            {
                var e = entries[i];
                for (int j = i + 1; j < entries.Count && entries[j].b.min.x <= e.b.max.x; j++)
                {
                    var f = entries[j];
                    if (e.rb == null && f.rb == null) continue;
                    if ((e.rb != null && e.rb == f.rb) || Physics.GetIgnoreLayerCollision(e.c.gameObject.layer, f.c.gameObject.layer)) continue;
                    if ((e.rb != null && !e.rb.detectCollisions) || (f.rb != null && !f.rb.detectCollisions)) continue;
                    bool trigger = e.c.isTrigger || f.c.isTrigger;
                    if (!trigger && !((e.rb != null && !e.rb.isKinematic) || (f.rb != null && !f.rb.isKinematic))) continue;
                    if (!Geo.Overlap(e.c, e.b, f.c, f.b)) continue;
                    var key = Key(e.c, f.c);
                    now[key] = key.Item1 == e.c.GetInstanceID() ? (e.c, f.c, trigger) : (f.c, e.c, trigger);
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var kv in before)
            {
                if (now.TryGetValue(kv.Key, out var n) && n.trigger == kv.Value.trigger) continue;
                var (a, b, trig) = kv.Value;
                if (!Present(a) || !Present(b)) continue;
                if (trig) Pair(a, b, "OnTriggerExit");
                else CollisionPair(a, b, "OnCollisionExit");
            }
            foreach (var kv in now)
            {
                var (a, b, trig) = kv.Value;
                bool stay = before.TryGetValue(kv.Key, out var old) && old.trigger == trig;
                if (trig) Pair(a, b, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else CollisionPair(a, b, stay ? "OnCollisionStay" : "OnCollisionEnter");
            }
        }

        // A non-kinematic body's round solid colliders (the people) are pushed out of the other solid colliders they overlap,
        // across the contact and level, so that a body walking into a wall or a person stops there and slides along it.
        // A contact steeper than 45 degrees is underfoot or overhead, which Gravity deals with. Against another non-kinematic
        // body each takes half the push.
        static void Separate()
        {
            var bodies = Engine.Live<Rigidbody>().Where(r => !r.isKinematic && r.detectCollisions && Object.IsAlive(r)).ToList();
            if (bodies.Count == 0) return;
            var solids = Physics.Colliders().Where(c => !c.isTrigger).ToList();
            foreach (var rb in bodies)
                foreach (var own in solids.Where(c => c.attachedRigidbody == rb).ToList())
                {
                    if (!own.Segment(out var p0, out var p1, out var r)) continue;
                    foreach (var other in solids)
                    {
                        var orb = other.attachedRigidbody;
                        if (orb == rb || (orb != null && !orb.detectCollisions) || Physics.GetIgnoreLayerCollision(own.gameObject.layer, other.gameObject.layer)) continue;
                        if (!own.bounds.Intersects(other.bounds)) continue;
                        other.Segment(out _, out _, out var ro);
                        Geo.Nearest(p0, p1, other, out var s, out var q);
                        Vector3 d = s - q;
                        float dist = d.magnitude, depth = r + ro - dist;
                        if (depth <= 0f || dist < 1e-6f || Mathf.Abs(d.y) > 0.7071f * dist) continue;
                        Vector3 push = new Vector3(d.x, 0f, d.z) * (depth / dist) * (orb != null && !orb.isKinematic ? 0.5f : 1f);
                        rb.transform.position += push;
                        p0 += push; p1 += push;
                    }
                }
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }
        static bool Present(Collider c) { return Object.IsAlive(c) && c.enabled && c.gameObject.activeInHierarchy; }

        static IEnumerable<GameObject> Targets(Collider c)
        {
            yield return c.gameObject;
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) yield return rb.gameObject;
        }
        static void Pair(Collider a, Collider b, string message)
        {
            foreach (var go in Targets(a).ToList()) if (Object.IsAlive(b)) Engine.Send(go, message, b);
            foreach (var go in Targets(b).ToList()) if (Object.IsAlive(a)) Engine.Send(go, message, a);
        }
        static void CollisionPair(Collider a, Collider b, string message)
        {
            Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero;
            Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
            foreach (var go in Targets(a).ToList()) if (Object.IsAlive(b)) Engine.Send(go, message, new Collision { other = b, relativeVelocity = vb - va });
            foreach (var go in Targets(b).ToList()) if (Object.IsAlive(a)) Engine.Send(go, message, new Collision { other = a, relativeVelocity = va - vb });
        }

        // A non-kinematic Rigidbody with useGravity falls at Physics.gravity until the bottom of its solid colliders
        // rests on the top of another solid collider under it (a top at most RestTolerance above that bottom) or
        // on y = 0. Its velocity otherwise moves it freely; there is no other collision response.
        static void Gravity(float dt)
        {
            var bodies = Engine.Live<Rigidbody>().Where(r => !r.isKinematic && Object.IsAlive(r)).ToList();
            if (bodies.Count == 0) return;
            var solids = Physics.Colliders().Where(c => !c.isTrigger).ToList();
            foreach (var rb in bodies)
            {
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                // Only a downward move is checked against colliders here. Upward motion passes
                // through solid colliders above, which Unity's solver would stop.
                Vector3 move = rb.velocity * dt;
                if (move.y < 0f)
                {
                    var own = solids.Where(c => c.attachedRigidbody == rb).Select(c => c.bounds).ToList();
                    float bottom = own.Count > 0 ? own.Min(b => b.min.y) : rb.transform.position.y;
                    Vector3 lo = own.Count > 0 ? new Vector3(own.Min(b => b.min.x), 0f, own.Min(b => b.min.z)) : rb.transform.position;
                    Vector3 hi = own.Count > 0 ? new Vector3(own.Max(b => b.max.x), 0f, own.Max(b => b.max.z)) : rb.transform.position;
                    // Unity has no built-in ground, but here y = 0 acts as a floor: a body whose
                    // bottom is at or above -0.05 stops there even with no collider beneath it.
                    // For example, a bottom at 0.02 moving -0.1 this step gets move.y = -0.02 and
                    // a vertical velocity of zero.
                    float support = bottom >= -RestTolerance ? 0f : float.NegativeInfinity;
                    foreach (var c in solids)
                    {
                        if (c.attachedRigidbody == rb) continue;
                        var b = c.bounds;
                        if (b.max.y > bottom + RestTolerance || b.max.y <= support) continue;
                        if (b.min.x > hi.x || b.max.x < lo.x || b.min.z > hi.z || b.max.z < lo.z) continue;
                        support = b.max.y;
                    }
                    if (bottom + move.y <= support)
                    {
                        move.y = support - bottom;
                        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
                    }
                }
                if (move != Vector3.zero) rb.transform.position += move;
            }
        }
    }
}
