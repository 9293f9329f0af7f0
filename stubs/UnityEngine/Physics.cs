// Stand-in for the Unity engine: sphere colliders, trigger events, ray casts and rigid bodies
// (no gravity, no dynamics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal virtual Vector3 Center { get { return transform.position; } }
        internal virtual float Radius { get { return 0; } }

        /// <summary>The rigid body on this object or the nearest parent.</summary>
        internal Rigidbody attached
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center { get { return transform.position + transform.rotation * center; } }
        internal override float Radius { get { return radius; } }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                if (value) constraints |= RigidbodyConstraints.FreezeRotation;
                else constraints &= ~RigidbodyConstraints.FreezeRotation;
            }
        }
        /// <summary>
        /// The move takes effect at once here, while Unity applies MovePosition at the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        internal static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static List<Collider> Active()
        {
            return Host.Objects(true).SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        /// <summary>Sends OnTriggerEnter to both sides of each pair that has just started to overlap.</summary>
        internal static void Step()
        {
            // Every overlap counts as a trigger, and only entering is reported; Unity also has
            // OnTriggerStay and OnTriggerExit, and gives colliders that are not triggers collision
            // messages instead.
            List<Collider> all = Active();
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.Center - b.Center).magnitude >= a.Radius + b.Radius) continue;
                    Rigidbody ra = a.attached, rb = b.attached;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    (int, int) key = (Math.Min(a.GetInstanceID(), b.GetInstanceID()), Math.Max(a.GetInstanceID(), b.GetInstanceID()));
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((a, b));
                }
            }
            touching.Clear();
            touching.UnionWith(now);
            foreach ((Collider a, Collider b) in entered)
            {
                Trigger(a, b);
                Trigger(b, a);
            }
        }

        static void Trigger(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            foreach (MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                Host.Send(m, "OnTriggerEnter", other);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Active().Where(c => (c.Center - position).magnitude < c.Radius + radius).ToArray();
        }

        /// <summary>The nearest collider along the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in Active())
            {
                Vector3 oc = origin - c.Center;
                float b = Vector3.Dot(oc, d);
                float disc = b * b - (oc.sqrMagnitude - c.Radius * c.Radius);
                if (disc < 0) continue;
                float s = (float)Math.Sqrt(disc);
                // From an origin inside a sphere this takes the exit point and so reports a hit,
                // while Unity's Raycast does not detect colliders that contain the origin.
                float t = -b - s >= 0 ? -b - s : -b + s;
                if (t < 0 || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }
    }
}
