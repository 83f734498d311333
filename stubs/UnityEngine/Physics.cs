// Part of the Unity engine stand-in: simple physics (collider volumes, raycasts, triggers, CharacterController, LayerMask).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, while Unity reads them from the project's layer
        /// settings. A name that is not in it gives -1 from NameToLayer, and GetMask skips it.
        /// </summary>
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Terrain";
            names[9] = "Character";
            names[10] = "Gem";
            names[11] = "Base";
        }

        int mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int value)
        {
            LayerMask result = new LayerMask();
            result.mask = value;
            return result;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }

    // A volume; boxes and capsules are tested as boxes in local space, spheres as spheres.
    public abstract class Collider : Component
    {
        public bool isTrigger;
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 c;
                float r;
                if (GetWorldSphere(out c, out r))
                {
                    return new Bounds(c, Vector3.one * (2f * r));
                }
                Vector3 localCenter, half;
                GetLocalBox(out localCenter, out half);
                Bounds result = new Bounds(transform.TransformPoint(localCenter), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    result.Encapsulate(transform.TransformPoint(localCenter + corner));
                }
                return result;
            }
        }

        internal virtual bool GetWorldSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        internal virtual void GetLocalBox(out Vector3 center, out Vector3 halfExtents)
        {
            center = Vector3.zero;
            halfExtents = Vector3.zero;
        }

        // Ray with a unit direction against the volume grown by inflate; a ray starting inside misses.
        internal bool Cast(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 c;
            float r;
            if (GetWorldSphere(out c, out r))
            {
                return CastSphere(origin, direction, c, r + inflate, out distance, out normal);
            }
            Vector3 localCenter, half;
            GetLocalBox(out localCenter, out half);
            Vector3 scale = transform.lossyScale;
            half += new Vector3(inflate / NonZero(scale.x), inflate / NonZero(scale.y), inflate / NonZero(scale.z));
            Vector3 o = transform.InverseTransformPoint(origin) - localCenter;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - localCenter - o;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half[i] || o[i] > half[i])
                    {
                        distance = 0f;
                        normal = Vector3.zero;
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Mathf.Min(tMax, t2);
            }
            distance = tMin;
            normal = Vector3.zero;
            if (axis < 0 || tMin > tMax || tMin < 0f)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = d[axis] > 0f ? -1f : 1f;
            normal = transform.TransformDirection(localNormal).normalized;
            return true;
        }

        static float NonZero(float f)
        {
            f = Mathf.Abs(f);
            return f < 1e-6f ? 1e-6f : f;
        }

        static bool CastSphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, direction);
            float c = Vector3.Dot(m, m) - radius * radius;
            distance = 0f;
            normal = Vector3.zero;
            float disc = b * b - c;
            if (c <= 0f || b > 0f || disc < 0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(disc);
            normal = (origin + direction * distance - center).normalized;
            return true;
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 c1, c2;
            float r1, r2;
            bool sphere1 = GetWorldSphere(out c1, out r1);
            bool sphere2 = other.GetWorldSphere(out c2, out r2);
            if (sphere1 && sphere2)
            {
                return (c1 - c2).sqrMagnitude <= (r1 + r2) * (r1 + r2);
            }
            if (sphere1)
            {
                return (other.bounds.ClosestPoint(c1) - c1).sqrMagnitude <= r1 * r1;
            }
            if (sphere2)
            {
                return (bounds.ClosestPoint(c2) - c2).sqrMagnitude <= r2 * r2;
            }
            return bounds.Intersects(other.bounds);
        }

        // Box of a capsule along direction (0 = X, 1 = Y, 2 = Z).
        internal static Vector3 CapsuleHalfExtents(float radius, float height, int direction)
        {
            Vector3 half = Vector3.one * radius;
            half[direction] = Mathf.Max(height * 0.5f, radius);
            return half;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void GetLocalBox(out Vector3 localCenter, out Vector3 halfExtents)
        {
            localCenter = center;
            halfExtents = size * 0.5f;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override void GetLocalBox(out Vector3 localCenter, out Vector3 halfExtents)
        {
            localCenter = center;
            halfExtents = CapsuleHalfExtents(radius, height, direction);
        }
    }

    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    // An upright capsule that moves its transform without colliding; always grounded.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        Vector3 lastVelocity;

        /// <summary>
        /// Unity's SimpleMove also ignores the y speed, but it adds gravity and stops at colliders.
        /// This one adds no gravity, passes through everything and always returns true, so the
        /// object never falls or lands.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            speed.y = 0f;
            transform.position += speed * Time.deltaTime;
            lastVelocity = speed;
            return true;
        }

        internal override void GetLocalBox(out Vector3 localCenter, out Vector3 halfExtents)
        {
            localCenter = center;
            halfExtents = CapsuleHalfExtents(radius, height, 1);
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Pairs of colliders (lower instance id first) that overlapped at the last check.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(origin, direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // For box and capsule colliders, the volume is grown by radius along each local axis,
            // which keeps edges and corners square. Near them, this sweep can hit sooner than
            // Unity's rounded sphere sweep would, or hit where that sweep would pass by.
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask);
        }

        static List<Collider> ActiveColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (Object found in EngineHost.FindObjects(typeof(Collider), false))
            {
                Collider c = (Collider)found;
                if (c.enabled)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return false;
            }
            direction = direction.normalized;
            bool any = false;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (c.Cast(origin, direction, radius, out distance, out normal) && distance <= maxDistance && (!any || distance < hitInfo.distance))
                {
                    any = true;
                    hitInfo.distance = distance;
                    hitInfo.normal = normal;
                    hitInfo.point = origin + direction * distance - normal * radius;
                    hitInfo.collider = c;
                }
            }
            return any;
        }

        internal static void ClearTriggers()
        {
            touching = new HashSet<(Collider, Collider)>();
        }

        // OnTriggerEnter/Exit when two colliders, one of them a trigger, start or stop overlapping.
        internal static void CheckTriggers()
        {
            // Unlike Unity, these messages need no Rigidbody or CharacterController on either
            // side. Also, no OnTriggerStay is sent while a pair keeps overlapping.
            List<Collider> colliders = ActiveColliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                    {
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach (var pair in now)
            {
                if (!before.Contains(pair))
                {
                    SendPair(pair.Item1, pair.Item2, "OnTriggerEnter");
                }
            }
            foreach (var pair in before)
            {
                if (!now.Contains(pair) && IsLive(pair.Item1) && IsLive(pair.Item2))
                {
                    SendPair(pair.Item1, pair.Item2, "OnTriggerExit");
                }
            }
        }

        static bool IsLive(Collider c)
        {
            return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void SendPair(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider receiver, Collider other, string message)
        {
            if (!IsLive(receiver) || !IsLive(other))
            {
                return;
            }
            foreach (Component c in receiver.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken)
                {
                    Messages.Send(mb, message, other);
                }
            }
        }
    }
}
