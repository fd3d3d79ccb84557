// Stand-in for the Unity engine's physics (UnityEngine): colliders are boxes; a Rigidbody's velocity
// moves its object each step; contacts that begin or end send OnTriggerEnter, OnCollisionEnter and
// OnCollisionExit to both objects; Raycast finds the nearest box hit. No forces, no solving.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moves each live Rigidbody by its velocity over the fixed step, then pairs the world bounds
    /// of every enabled collider on a body with those of other bodies or of none, and diffs that
    /// pair set against the last step's contacts to send begin and end messages; Raycast tests each
    /// box in its own rotated frame.
    /// </summary>
    public class Collider : Behaviour
    {
        static int count;
        internal readonly int id = ++count;
        public Vector3 center, size = Vector3.one;
        public bool isTrigger;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() != null) return t.GetComponent<Rigidbody>();
                return null;
            }
        }

        /// <summary>World corners of the box's axis-aligned bounds.</summary>
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Quaternion r = transform.rotation;
            Vector3 a = r * new Vector3(size.x / 2, 0, 0), b = r * new Vector3(0, size.y / 2, 0), c = r * new Vector3(0, 0, size.z / 2);
            Vector3 extent = new Vector3(
                Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x),
                Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y),
                Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
            min = transform.position + r * center - extent;
            max = transform.position + r * center + extent;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public static class LayerMask
    {
        // The engine's built-in layers, then this project's own (8 and on).
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ragdoll", "ghostTrap" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(List<GameObject> live)
        {
            return live.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        static float At(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        /// <summary>The nearest box within maxDistance on the layers in layerMask; boxes holding the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Colliders(Engine.Live()))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Quaternion inverse = Quaternion.Inverse(c.transform.rotation);
                Vector3 o = inverse * (origin - c.transform.position) - c.center, v = inverse * dir;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = 0;
                for (int k = 0; k < 3; k++)
                {
                    float h = At(c.size, k) / 2, ok = At(o, k), vk = At(v, k);
                    if (Math.Abs(vk) < 1e-9f)
                    {
                        if (Math.Abs(ok) > h) far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = Math.Min((-h - ok) / vk, (h - ok) / vk), t2 = Math.Max((-h - ok) / vk, (h - ok) / vk);
                    if (t1 > near) { near = t1; axis = k; }
                    far = Math.Min(far, t2);
                }
                if (near > far || near <= 0 || near > best) continue;
                Vector3 normal = Vector3.zero;
                if (axis == 0) normal.x = -Math.Sign(v.x); else if (axis == 1) normal.y = -Math.Sign(v.y); else normal.z = -Math.Sign(v.z);
                best = near;
                hitInfo = new RaycastHit { point = origin + dir * near, normal = c.transform.rotation * normal, collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>One physics step: moves the rigidbodies, then reports contacts that began or ended.</summary>
        internal static void Simulate()
        {
            List<GameObject> live = Engine.Live();
            foreach (Rigidbody r in live.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
                r.transform.position += r.velocity * Time.fixedDeltaTime;
            List<Collider> all = Colliders(live);
            Dictionary<Collider, Rigidbody> bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            Dictionary<Collider, (Vector3, Vector3)> bounds = new Dictionary<Collider, (Vector3, Vector3)>();
            foreach (Collider c in all)
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                bounds[c] = (min, max);
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in all.Where(c => bodies[c] != null))
                foreach (Collider b in all)
                {
                    if (bodies[b] == bodies[a] || (bodies[b] != null && b.id < a.id)) continue;
                    (Vector3 aMin, Vector3 aMax) = bounds[a];
                    (Vector3 bMin, Vector3 bMax) = bounds[b];
                    // The test uses axis-aligned bounds, so a turned box touches more than its
                    // true shape, where Unity tests the real box.
                    if (aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z)
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            List<(Collider, Collider)> begun = now.Except(contacts).ToList(), ended = contacts.Except(now).ToList();
            contacts = now;
            foreach ((Collider a, Collider b) in begun)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Tell(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
                Tell(b, a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
            }
            // Ended trigger contacts send nothing here, while Unity sends OnTriggerExit; no Stay
            // message is sent either.
            foreach ((Collider a, Collider b) in ended)
                if (!a.isTrigger && !b.isTrigger)
                {
                    Tell(a, b, "OnCollisionExit", false);
                    Tell(b, a, "OnCollisionExit", false);
                }
        }

        static void Tell(Collider to, Collider other, string message, bool trigger)
        {
            object argument = trigger ? other : (object)new Collision { collider = other };
            foreach (Component c in to.gameObject.components.ToList()) Engine.Send(c, message, argument);
        }
    }
}
