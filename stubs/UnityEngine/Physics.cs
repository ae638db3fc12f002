// Stand-in for Unity's Physics and RaycastHit: raycasts, overlaps, gravity and the once-a-frame physics step.
using System.Collections.Generic;
using UnityEngine.AI;

namespace UnityEngine
{
    /// <summary>What a raycast hit: the point, the collider and its transform.</summary>
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }

        // As Unity: the transform of the collider's Rigidbody, else the collider's own.
        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody body = collider.GetComponentInParent<Rigidbody>();
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    /// <summary>Queries over the enabled colliders of active objects, and the step that moves bodies and agents.</summary>
    public static class Physics
    {
        private const float Eps = 1e-3f;
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // Nearest hit first; triggers count (Unity's default); a collider holding the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f)
            {
                return false;
            }
            foreach (Collider c in Live(layerMask))
            {
                if (!Touch(c, origin, origin, 0f) && Cast(c, origin, d, out float t) && t <= maxDistance)
                {
                    maxDistance = t;
                    hitInfo = new RaycastHit { point = origin + d * t, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Live(layerMask).FindAll(c => Touch(c, position, position, radius)).ToArray();
        }

        // Called by the engine once a frame: bodies move, agents walk, then new trigger overlaps are sent.
        internal static void Step(float deltaTime)
        {
            if (deltaTime <= 0f)
            {
                return;
            }
            foreach (Rigidbody body in Object.SceneObjects<Rigidbody>())
            {
                body.Step(deltaTime);
            }
            foreach (NavMeshAgent agent in Object.SceneObjects<NavMeshAgent>())
            {
                agent.Step(deltaTime);
            }
            Triggers();
        }

        // Sets body on top of the highest solid collider below that its solid colliders (or only `only`)
        // were above before moving by move, or hold their lowest centre above, and now reach (so a body pushed
        // slightly into the ground is set back on top, as Unity's depenetration does); true when one stands on one.
        internal static bool Land(Transform body, Collider only, Vector3 move)
        {
            var own = new List<Collider>(body.GetComponentsInChildren<Collider>());
            List<Collider> others = Live(-1).FindAll(o => !o.isTrigger && !own.Contains(o));
            bool grounded = false;
            float lift = 0f;
            foreach (Collider c in own)
            {
                if ((only != null && c != only) || !c.enabled || c.isTrigger)
                {
                    continue;
                }
                c.Shape(out Vector3 lo, out Vector3 hi, out float r);
                float bottom = lo.y - r;
                foreach (Collider o in others)
                {
                    o.Shape(out Vector3 olo, out Vector3 ohi, out float q);
                    float top = ohi.y + q, s = r + q;
                    if (Gap(lo.x, hi.x, olo.x, ohi.x) + Gap(lo.z, hi.z, olo.z, ohi.z) < s * s
                        && (bottom - move.y >= top - Eps || lo.y >= top) && bottom <= top + Eps)
                    {
                        grounded = true;
                        lift = System.MathF.Max(lift, top - bottom);
                    }
                }
            }
            if (lift > 0f)
            {
                body.position += new Vector3(0f, lift, 0f);
            }
            return grounded;
        }

        private static void Triggers()
        {
            List<Collider> cs = Live(-1);
            int n = cs.Count;
            var bodies = new Rigidbody[n];
            var movers = new bool[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cs[i].GetComponentInParent<Rigidbody>();
                movers[i] = bodies[i] != null || cs[i].GetComponent<CharacterController>() != null;
            }
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(int, int)>();
            for (int i = 0; i < n; i++)
            {
                cs[i].Shape(out Vector3 lo, out Vector3 hi, out float r);
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    if ((a.isTrigger || b.isTrigger) && (movers[i] || movers[j]) && a.gameObject != b.gameObject
                        && (bodies[i] == null || bodies[i] != bodies[j]) && Touch(b, lo, hi, r))
                    {
                        now.Add((a, b));
                        if (!_touching.Contains((a, b)) && !_touching.Contains((b, a)))
                        {
                            enter.Add((i, j));
                        }
                    }
                }
            }
            _touching = now;
            foreach ((int i, int j) in enter)
            {
                Send(cs[i], bodies[i], cs[j]);
                Send(cs[j], bodies[j], cs[i]);
            }
        }

        // OnTriggerEnter goes to the collider's object and, as in Unity, to its Rigidbody's object if another.
        private static void Send(Collider c, Rigidbody body, Collider other)
        {
            c.gameObject.SendToBehaviours("OnTriggerEnter", other);
            if (body != null && body.gameObject != c.gameObject)
            {
                body.gameObject.SendToBehaviours("OnTriggerEnter", other);
            }
        }

        private static List<Collider> Live(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.SceneObjects<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // Whether c's shape meets the box lo..hi grown by r.
        private static bool Touch(Collider c, Vector3 lo, Vector3 hi, float r)
        {
            c.Shape(out Vector3 a, out Vector3 b, out float q);
            float s = r + q;
            return Gap(lo.x, hi.x, a.x, b.x) + Gap(lo.y, hi.y, a.y, b.y) + Gap(lo.z, hi.z, a.z, b.z) <= s * s;
        }

        // Squared gap between the intervals a0..a1 and b0..b1.
        private static float Gap(float a0, float a1, float b0, float b1)
        {
            float g = System.MathF.Max(0f, System.MathF.Max(a0 - b1, b0 - a1));
            return g * g;
        }

        // Entry distance of the ray o + t d (d unit, o outside) into c's shape.
        private static bool Cast(Collider c, Vector3 o, Vector3 d, out float t)
        {
            c.Shape(out Vector3 lo, out Vector3 hi, out float r);
            if (r == 0f)
            {
                float t1 = float.MaxValue;
                t = 0f;
                return Slab(o.x, d.x, lo.x, hi.x, ref t, ref t1) && Slab(o.y, d.y, lo.y, hi.y, ref t, ref t1)
                    && Slab(o.z, d.z, lo.z, hi.z, ref t, ref t1);
            }
            // A Y-axis capsule (a sphere when lo == hi): its side, then its two end spheres.
            t = float.MaxValue;
            float px = o.x - lo.x, pz = o.z - lo.z, a = d.x * d.x + d.z * d.z, b = px * d.x + pz * d.z;
            float disc = b * b - a * (px * px + pz * pz - r * r);
            if (a > 1e-12f && disc >= 0f)
            {
                float s = (-b - System.MathF.Sqrt(disc)) / a, y = o.y + d.y * s;
                if (s >= 0f && y >= lo.y && y <= hi.y)
                {
                    t = s;
                }
            }
            Sphere(o, d, lo, r, ref t);
            Sphere(o, d, hi, r, ref t);
            return t < float.MaxValue;
        }

        private static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (System.MathF.Abs(d) < 1e-9f)
            {
                return o >= lo && o <= hi;
            }
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = System.MathF.Max(t0, System.MathF.Min(a, b));
            t1 = System.MathF.Min(t1, System.MathF.Max(a, b));
            return t0 <= t1;
        }

        private static void Sphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float t)
        {
            Vector3 p = o - c;
            float b = p.x * d.x + p.y * d.y + p.z * d.z, disc = b * b - (p.sqrMagnitude - r * r);
            float s = -b - System.MathF.Sqrt(System.MathF.Max(disc, 0f));
            if (disc >= 0f && s >= 0f && s < t)
            {
                t = s;
            }
        }
    }
}
