// Stand-in for Unity's physics: rigidbodies integrated each fixed step, box and sphere colliders with world bounds, trigger enter messages, solid contacts (pushed out, no bounce), overlap and ray queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        internal Vector3 acceleration;

        public Vector3 velocity { get; set; }

        /// <summary>Kept as set; the body does not turn.</summary>
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;

        /// <summary>Applied at the next fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            acceleration += force;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The rigidbody this collider moves with (on its object or a parent).</summary>
        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    Rigidbody body = t.go.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal virtual Shape WorldShape() => new Shape { min = transform.position, max = transform.position, center = transform.position };
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>The world axis-aligned box around the eight transformed corners.</summary>
        internal override Shape WorldShape()
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
                    size.y * ((i & 2) == 0 ? -0.5f : 0.5f),
                    size.z * ((i & 4) == 0 ? -0.5f : 0.5f));
                Vector3 p = transform.LocalToWorld(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Shape { min = min, max = max, center = (min + max) * 0.5f };
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 c = transform.position;
            return new Shape { sphere = true, radius = r, center = c, min = c - new Vector3(r, r, r), max = c + new Vector3(r, r, r) };
        }
    }

    /// <summary>A collider's world shape: a sphere, or an axis-aligned box (min/max also bound the sphere).</summary>
    internal struct Shape
    {
        public bool sphere;
        public float radius;
        public Vector3 center, min, max;

        public bool Overlaps(Shape other)
        {
            if (sphere && other.sphere)
            {
                float r = radius + other.radius;
                return (center - other.center).sqrMagnitude <= r * r;
            }
            if (sphere)
            {
                return other.DistanceSquared(center) <= radius * radius;
            }
            if (other.sphere)
            {
                return DistanceSquared(other.center) <= other.radius * other.radius;
            }
            return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
        }

        /// <summary>Squared distance from a point to the box.</summary>
        public float DistanceSquared(Vector3 p)
        {
            float dx = Math.Max(Math.Max(min.x - p.x, 0f), p.x - max.x);
            float dy = Math.Max(Math.Max(min.y - p.y, 0f), p.y - max.y);
            float dz = Math.Max(Math.Max(min.z - p.z, 0f), p.z - max.z);
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Distance along the ray to the shape, or -1.</summary>
        public float Raycast(Ray ray)
        {
            Vector3 o = ray.origin, d = ray.direction;
            if (sphere)
            {
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, d);
                float c = oc.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (disc < 0f)
                {
                    return -1f;
                }
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0f ? t : (c <= 0f ? 0f : -1f);
            }
            float near = 0f, far = float.MaxValue;
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return -1f;
                }
            }
            return near;
        }
    }

    internal struct LiveCollider
    {
        public Collider collider;
        public Shape shape;
        public Rigidbody body;
    }

    public static class Physics
    {
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<long> touching = new HashSet<long>();

        /// <summary>The enabled colliders on active objects that overlap the sphere (triggers included).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            Shape query = new Shape { sphere = true, radius = radius, center = position };
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in colliders)
            {
                if (IsLive(c) && c.WorldShape().Overlaps(query))
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }

        /// <summary>The nearest enabled collider on an active object that the ray hits.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float best = float.MaxValue;
            foreach (Collider c in colliders)
            {
                if (!IsLive(c))
                {
                    continue;
                }
                float t = c.WorldShape().Raycast(ray);
                if (t >= 0f && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool IsLive(Collider c)
        {
            return !c.destroyed && c.enabled && c.go.activeInHierarchy;
        }

        internal static void Track(Component c)
        {
            if (c is Rigidbody body)
            {
                bodies.Add(body);
            }
            else if (c is Collider collider)
            {
                colliders.Add(collider);
            }
        }

        internal static void Compact()
        {
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        internal static void Reset()
        {
            bodies.Clear();
            colliders.Clear();
            touching.Clear();
        }

        /// <summary>One fixed step: move the bodies, then send OnTriggerEnter for trigger pairs that start to overlap.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in bodies.ToArray())
            {
                if (body.destroyed || !body.go.activeInHierarchy)
                {
                    continue;
                }
                Vector3 a = body.acceleration + (body.useGravity ? gravity : Vector3.zero);
                body.velocity = body.velocity + a * dt;
                body.transform.position = body.transform.position + body.velocity * dt;
                body.acceleration = Vector3.zero;
            }

            ResolveContacts();

            List<LiveCollider> live = new List<LiveCollider>();
            foreach (Collider c in colliders)
            {
                if (IsLive(c))
                {
                    live.Add(new LiveCollider { collider = c, shape = c.WorldShape(), body = c.Body });
                }
            }
            live.Sort((a, b) => a.shape.min.x.CompareTo(b.shape.min.x));
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
            {
                LiveCollider a = live[i];
                for (int j = i + 1; j < live.Count && live[j].shape.min.x <= a.shape.max.x; j++)
                {
                    LiveCollider b = live[j];
                    if ((!a.collider.isTrigger && !b.collider.isTrigger) || a.collider.go == b.collider.go
                        || (a.body != null && ReferenceEquals(a.body, b.body)) || !a.shape.Overlaps(b.shape))
                    {
                        continue;
                    }
                    int idA = a.collider.id, idB = b.collider.id;
                    long key = idA < idB ? ((long)idA << 32) | (uint)idB : ((long)idB << 32) | (uint)idA;
                    now.Add(key);
                    if (!touching.Contains(key))
                    {
                        entered.Add(new KeyValuePair<Collider, Collider>(a.collider, b.collider));
                    }
                }
            }
            touching = now;
            foreach (KeyValuePair<Collider, Collider> pair in entered)
            {
                SendTriggerEnter(pair.Key, pair.Value);
                SendTriggerEnter(pair.Value, pair.Key);
            }
        }

        /// <summary>
        /// Solid contacts, without bounce (Unity's default material): a solid collider of a moving body that
        /// overlaps a solid collider of something else is pushed out along the shortest way, and the body
        /// loses its speed into the surface.
        /// </summary>
        private static void ResolveContacts()
        {
            foreach (Collider a in colliders.ToArray())
            {
                Rigidbody body = a.isTrigger || !IsLive(a) ? null : a.Body;
                if (body == null || body.destroyed)
                {
                    continue;
                }
                foreach (Collider b in colliders.ToArray())
                {
                    if (b.isTrigger || !IsLive(b) || b.go == a.go || ReferenceEquals(b.Body, body))
                    {
                        continue;
                    }
                    Shape mine = a.WorldShape(), other = b.WorldShape();
                    if (!mine.Overlaps(other))
                    {
                        continue;
                    }
                    Vector3 push = PushOut(mine, other);
                    float length = push.magnitude;
                    if (length <= 0f)
                    {
                        continue;
                    }
                    body.transform.position = body.transform.position + push;
                    Vector3 normal = push * (1f / length);
                    Vector3 v = body.velocity;
                    float into = Vector3.Dot(v, normal);
                    if (into < 0f)
                    {
                        body.velocity = v - normal * into;
                    }
                }
            }
        }

        /// <summary>The smallest move of shape a that ends its overlap with b (spheres and axis-aligned boxes).</summary>
        private static Vector3 PushOut(Shape a, Shape b)
        {
            if (a.sphere && b.sphere)
            {
                Vector3 d = a.center - b.center;
                float distance = d.magnitude;
                return distance > 0f ? d * ((a.radius + b.radius - distance) / distance) : new Vector3(0f, a.radius + b.radius, 0f);
            }
            if (a.sphere)
            {
                Vector3 c = a.center;
                Vector3 closest = new Vector3(Math.Max(b.min.x, Math.Min(c.x, b.max.x)), Math.Max(b.min.y, Math.Min(c.y, b.max.y)), Math.Max(b.min.z, Math.Min(c.z, b.max.z)));
                Vector3 d = c - closest;
                float distance = d.magnitude;
                if (distance > 0f)
                {
                    return d * ((a.radius - distance) / distance);
                }
            }
            // boxes, or a sphere whose centre is inside the box: out through the nearest face
            float[] moves = { b.max.x - a.min.x, b.min.x - a.max.x, b.max.y - a.min.y, b.min.y - a.max.y, b.max.z - a.min.z, b.min.z - a.max.z };
            int best = 0;
            for (int i = 1; i < moves.Length; i++)
            {
                if (Math.Abs(moves[i]) < Math.Abs(moves[best]))
                {
                    best = i;
                }
            }
            float m = moves[best];
            return best < 2 ? new Vector3(m, 0f, 0f) : best < 4 ? new Vector3(0f, m, 0f) : new Vector3(0f, 0f, m);
        }

        /// <summary>OnTriggerEnter(other) to the scripts of the collider's object and of its rigidbody's object.</summary>
        private static void SendTriggerEnter(Collider self, Collider other)
        {
            if (!IsLive(self) || !IsLive(other))
            {
                return;
            }
            object[] args = { other };
            GameObject owner = self.go;
            Runtime.SendToObject(owner, m => m.OnTriggerEnter, args);
            Rigidbody body = self.Body;
            if (body != null && body.go != owner && !body.destroyed)
            {
                Runtime.SendToObject(body.go, m => m.OnTriggerEnter, args);
            }
        }
    }
}
