// Stand-in for UnityEngine's Physics (engine module, see README). Queries answer from the world
// bounds of live colliders and, for rays, from the flat open plane y = 0. StepWorld (called by the
// core after each fixed step's FixedUpdate) starts play-on-awake audio and particles that went
// live, drives wheels, integrates rigidbodies, moves NavMeshAgents, sends OnTriggerEnter/Stay/Exit
// and OnCollisionEnter/Stay/Exit from overlapping bounds, and pushes overlapping solid bodies apart
// until they just touch (no bounce, momentum kept). The host may also deliver contacts with
// DeliverCollision* and triggers with DeliverTrigger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>A source the engine starts when it goes live (AudioSource, ParticleSystem).</summary>
    internal interface IPlayOnAwake
    {
        bool PlaysOnAwake { get; }
        void AutoPlay();
        void AutoStop();
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>Pairs by identity (a destroyed Object compares equal to null, so not by ==).</summary>
        sealed class Pairs : IEqualityComparer<(Collider, Collider)>
        {
            public static readonly Pairs By = new Pairs();
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            public int GetHashCode((Collider, Collider) p) => HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2));
        }

        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>(Pairs.By);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(Pairs.By);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(Pairs.By);
        static readonly HashSet<(Collider, Collider)> delivered = new HashSet<(Collider, Collider)>(Pairs.By);

        // ---- settings -------------------------------------------------------------------------

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredLayers[layer1, layer2] = ignore; ignoredLayers[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers[layer1, layer2];
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => ignoredPairs.Contains((collider1, collider2));

        // ---- queries --------------------------------------------------------------------------

        /// <summary>Enabled colliders on active, live (non-asset) objects.</summary>
        internal static List<Collider> LiveColliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        static bool Passes(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) return false;
            return true;
        }

        internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
        {
            Vector3 p = ray.GetPoint(d);
            Bounds b = c.bounds;
            Vector3 n = Vector3.zero, rel = p - b.center, e = b.extents;
            int axis = 0; float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float f = e[i] > 1e-6f ? Mathf.Abs(rel[i]) / e[i] : 0f;
                if (f > best) { best = f; axis = i; }
            }
            n[axis] = rel[axis] >= 0f ? 1f : -1f;
            return new RaycastHit { point = p, normal = n, distance = d, collider = c };
        }

        /// <summary>Every hit along the ray: collider bounds (not those the ray starts in, as in the engine), and the plane y = 0 when the ray comes down onto it.</summary>
        static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if (!Passes(c, layerMask, q)) continue;
                Bounds b = c.bounds;
                if (radius > 0f) b.Expand(radius * 2f);
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d <= maxDistance) hits.Add(MakeHit(c, ray, d));
            }
            Vector3 o = ray.origin, dir = ray.direction;
            if (o.y - radius >= 0f && dir.y < 0f)
            {
                float d = (o.y - radius) / -dir.y;
                if (d <= maxDistance)
                {
                    Vector3 p = ray.GetPoint(d); p.y = 0f;
                    hits.Add(new RaycastHit { point = p, normal = Vector3.up, distance = d });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => LiveColliders().Where(c => Passes(c, layerMask, queryTriggerInteraction) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = new Bounds(center, Vector3.zero);
            Quaternion rot = orientation.w == 0f && orientation.x == 0f && orientation.y == 0f && orientation.z == 0f ? Quaternion.identity : orientation;
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + rot * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            return LiveColliders().Where(c => Passes(c, layerMask, queryTriggerInteraction) && c.bounds.Intersects(box)).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        // ---- the step -------------------------------------------------------------------------

        /// <summary>Sources that play on awake: live last step, and those the game played or stopped before they went live.</summary>
        static HashSet<IPlayOnAwake> awake = new HashSet<IPlayOnAwake>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<IPlayOnAwake> handled = new HashSet<IPlayOnAwake>(ReferenceEqualityComparer.Instance);
        internal static void Handled(IPlayOnAwake source) { if (!awake.Contains(source)) handled.Add(source); }

        /// <summary>A source's object went live or left (activated, instantiated, deactivated): it starts or stops at once, as in the engine.</summary>
        internal static void WentLive(IPlayOnAwake source, bool live)
        {
            if (live == awake.Contains(source)) return;
            if (!live) { awake.Remove(source); source.AutoStop(); return; }
            awake.Add(source);
            if (!handled.Remove(source) && source.PlaysOnAwake) source.AutoPlay();
        }

        static partial void StepWorld(float dt)
        {
            var wheels = new List<WheelCollider>();
            var bodies = new List<Rigidbody>();
            var agents = new List<UnityEngine.AI.NavMeshAgent>();
            var nowAwake = new HashSet<IPlayOnAwake>(ReferenceEqualityComparer.Instance);
            var colliders = new List<Collider>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c is Collider col && col.enabled) colliders.Add(col);
                    if (c is WheelCollider w && w.enabled) wheels.Add(w);
                    else if (c is Rigidbody rb) bodies.Add(rb);
                    else if (c is UnityEngine.AI.NavMeshAgent a && a.enabled) agents.Add(a);
                    else if (c is IPlayOnAwake p && (!(c is Behaviour b) || b.enabled)) nowAwake.Add(p);
                }
            }

            // play-on-awake sources start when they go live and stop when they leave
            foreach (IPlayOnAwake p in nowAwake)
                if (!awake.Contains(p) && !handled.Remove(p) && p.PlaysOnAwake) p.AutoPlay();
            foreach (IPlayOnAwake p in awake)
                if (!nowAwake.Contains(p)) p.AutoStop();
            awake = nowAwake;
            handled.RemoveWhere(p => !(Object)p);

            foreach (WheelCollider w in wheels) w.Drive(dt);
            foreach (Rigidbody rb in bodies) rb.Step(dt);
            foreach (var a in agents) a.Step(dt);
            StepTriggers(colliders);
            StepContacts(colliders);
        }

        /// <summary>Trigger pairs from overlapping world bounds: Enter when they start, Stay while they last, Exit when they part.
        /// A pair needs a Rigidbody on at least one side (not the same one on both), as in the engine.</summary>
        static void StepTriggers(List<Collider> all)
        {
            var info = all.Select(c => (c, b: c.bounds, rb: c.attachedRigidbody, layer: c.gameObject.layer)).ToArray();
            var now = new HashSet<(Collider, Collider)>(Pairs.By);
            foreach (var t in info)
            {
                if (!t.c.isTrigger) continue;
                foreach (var o in info)
                {
                    if (o.c == t.c || (o.rb == null && t.rb == null) || o.rb == t.rb || ignoredLayers[t.layer, o.layer]) continue;
                    if ((o.c.isTrigger && now.Contains((o.c, t.c))) || ignoredPairs.Contains((t.c, o.c)) || delivered.Contains((t.c, o.c))) continue;
                    if (t.b.Intersects(o.b)) now.Add((t.c, o.c));
                }
            }
            touching = Report(now, touching, SendTrigger, "OnTrigger");
        }

        /// <summary>Enter for the pairs that start, Stay for those that last, Exit for those that part while both sides are live; returns the pairs now.</summary>
        static HashSet<(Collider, Collider)> Report(HashSet<(Collider, Collider)> now, HashSet<(Collider, Collider)> was, Action<Collider, Collider, string> send, string on)
        {
            foreach (var pair in now)
                send(pair.Item1, pair.Item2, on + (was.Contains(pair) ? "Stay" : "Enter"));
            foreach (var pair in was)
                if (!now.Contains(pair) && Live(pair.Item1) && Live(pair.Item2))
                    send(pair.Item1, pair.Item2, on + "Exit");
            return now;
        }

        static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>Contact pairs of solid colliders (not wheels, which touch only the plane) from overlapping world bounds:
        /// OnCollisionEnter when they meet, Stay while they touch, Exit when they part. A pair needs a non-kinematic
        /// Rigidbody on at least one side (not the same one on both) and layers that collide, as in the engine.</summary>
        static void StepContacts(List<Collider> all)
        {
            var info = all.Where(c => !c.isTrigger && !(c is WheelCollider)).Select(c => (c, b: c.bounds, rb: c.attachedRigidbody, layer: c.gameObject.layer)).ToArray();
            var now = new HashSet<(Collider, Collider)>(Pairs.By);
            foreach (var d in info)
            {
                if (d.rb == null || d.rb.isKinematic) continue;
                foreach (var o in info)
                    if (o.rb != d.rb && !ignoredLayers[d.layer, o.layer] && !ignoredPairs.Contains((d.c, o.c)) && d.b.Intersects(o.b))
                        now.Add(d.c.GetInstanceID() < o.c.GetInstanceID() ? (d.c, o.c) : (o.c, d.c));
            }
            contacts = Report(now, contacts, SendCollision, "OnCollision");
            foreach (var pair in now) Separate(pair.Item1, pair.Item2);
        }

        /// <summary>How far solid bodies are left inside each other, so that bodies pressed together stay one contact.</summary>
        const float Skin = 0.01f;

        /// <summary>Solid bodies do not pass through each other: two that overlap are pushed apart along the shortest way
        /// out of each other's bounds until they just touch, and lose the part of their velocities that drives one into
        /// the other. Both share the push and the loss by inverse mass (momentum kept); a kinematic or static side, or an
        /// axis its constraints freeze, holds and leaves it all to the other.</summary>
        static void Separate(Collider a, Collider b)
        {
            if (!Live(a) || !Live(b) || a.isTrigger || b.isTrigger) return;
            Bounds ba = a.bounds, bb = b.bounds;
            if (!ba.Intersects(bb)) return;
            int axis = 0; float depth = float.PositiveInfinity, side = 1f;
            for (int i = 0; i < 3; i++)
            {
                float below = ba.max[i] - bb.min[i], above = bb.max[i] - ba.min[i]; // a's way out below b, or above it
                if (below < depth) { depth = below; axis = i; side = 1f; }
                if (above < depth) { depth = above; axis = i; side = -1f; }
            }
            Vector3 n = Vector3.zero; n[axis] = side; // from a toward b
            Rigidbody ra = Mobile(a, axis), rb = Mobile(b, axis);
            float wa = ra != null ? 1f / ra.mass : 0f, wb = rb != null ? 1f / rb.mass : 0f;
            if (wa + wb <= 0f) return;
            float push = Mathf.Max(0f, depth - Skin) / (wa + wb);
            float approach = Vector3.Dot((ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero), n) / (wa + wb);
            if (ra != null)
            {
                ra.transform.position -= n * (push * wa);
                if (approach > 0f) ra.velocity -= n * (approach * wa);
            }
            if (rb != null)
            {
                rb.transform.position += n * (push * wb);
                if (approach > 0f) rb.velocity += n * (approach * wb);
            }
        }

        /// <summary>The collider's Rigidbody where contacts may move it along the axis: non-kinematic, the axis not frozen.</summary>
        static Rigidbody Mobile(Collider c, int axis)
        {
            Rigidbody rb = c.attachedRigidbody;
            if (rb == null || rb.isKinematic) return null;
            return (rb.constraints & (RigidbodyConstraints)((int)RigidbodyConstraints.FreezePositionX << axis)) != 0 ? null : rb;
        }

        /// <summary>Sends a message to a collider's object, and to its Rigidbody's object when that is another one.</summary>
        static void Send(Collider to, string message, object arg)
        {
            if (!to) return;
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static void SendTrigger(Collider trigger, Collider other, string message)
        {
            Send(trigger, message, other);
            Send(other, message, trigger);
        }

        // ---- host API -------------------------------------------------------------------------

        /// <summary>Host: the trigger and the other collider meet (enter) or part (exit); both sides get the message.
        /// While delivered, the step leaves that pair to the host.</summary>
        public static void DeliverTrigger(Collider trigger, Collider other, bool enter = true)
        {
            if (enter) delivered.Add((trigger, other)); else delivered.Remove((trigger, other));
            touching.Remove((trigger, other));
            SendTrigger(trigger, other, enter ? "OnTriggerEnter" : "OnTriggerExit");
        }

        /// <summary>Host: a and b touch; each side gets OnCollisionEnter with a Collision about the other.</summary>
        public static void DeliverCollision(Collider a, Collider b) => SendCollision(a, b, "OnCollisionEnter");
        /// <summary>Host: a and b keep touching (OnCollisionStay on both sides).</summary>
        public static void DeliverCollisionStay(Collider a, Collider b) => SendCollision(a, b, "OnCollisionStay");
        /// <summary>Host: a and b part (OnCollisionExit on both sides).</summary>
        public static void DeliverCollisionExit(Collider a, Collider b) => SendCollision(a, b, "OnCollisionExit");

        static void SendCollision(Collider a, Collider b, string message)
        {
            Send(a, message, MakeCollision(a, b));
            Send(b, message, MakeCollision(b, a));
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 rel = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
            Bounds bs = self.bounds, bo = other.bounds;
            Vector3 point = (bo.ClosestPoint(bs.center) + bs.ClosestPoint(bo.center)) * 0.5f;
            Vector3 normal = (bs.center - bo.center).normalized;
            float ms = rs != null ? rs.mass : float.PositiveInfinity, mo = ro != null ? ro.mass : float.PositiveInfinity;
            float m = float.IsInfinity(ms) ? mo : float.IsInfinity(mo) ? ms : ms * mo / (ms + mo);
            return new Collision
            {
                collider = other,
                relativeVelocity = rel,
                impulse = float.IsInfinity(m) ? Vector3.zero : rel * m,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } },
            };
        }
    }
}
