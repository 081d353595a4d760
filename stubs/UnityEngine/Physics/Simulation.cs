// Stand-in for the Unity engine: the simple physics simulation shared by 3D and 2D. Each fixed step moves the
// dynamic bodies (gravity, drag, velocity), pushes them out of the colliders they overlap, bounces them by the
// materials' bounciness, and sends OnTrigger/OnCollision Enter, Stay and Exit (with the 2D suffix for 2D).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Simulation
    {
        internal interface IShape
        {
            GameObject gameObject { get; }
            bool Live { get; }
            bool Trigger { get; }
            float Bounce { get; }
            Bounds Box { get; }
            // A sphere's or capsule's radius and the point of its core (centre, axis segment) nearest to p; a box's are 0
            // and its own nearest point.
            float Radius { get; }
            Vector3 Nearest(Vector3 p);
            IBody Body { get; }
            object Collision(IShape other, Vector3 relativeVelocity);
        }
        internal interface IBody
        {
            Transform transform { get; }
            bool Live { get; }
            bool Dynamic { get; }
            Vector3 Velocity { get; set; }
            Vector3 Gravity { get; }
            float Drag { get; }
        }

        internal const float ContactOffset = 0.01f;
        static readonly Dictionary<string, HashSet<KeyValuePair<IShape, IShape>>> s_Contacts = new Dictionary<string, HashSet<KeyValuePair<IShape, IShape>>>();

        internal static Bounds WorldBox(Matrix4x4 m, Bounds local)
        {
            var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        internal static void Step<TB, TS>(List<TB> bodies, List<TS> shapes, string suffix) where TB : Object, IBody where TS : Object, IShape
        {
            bodies.RemoveAll(b => b.m_Destroyed);
            shapes.RemoveAll(s => s.m_Destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (var b in bodies)
                if (b.Live && b.Dynamic)
                {
                    b.Velocity = (b.Velocity + b.Gravity * dt) / (1f + dt * b.Drag);
                    b.transform.position += b.Velocity * dt;
                }
            var live = shapes.Where(s => s.gameObject != null && s.Live).Cast<IShape>().ToList();
            // Each shape's box and body as the step finds them (a push moves the two shapes' boxes).
            var box = live.ToDictionary(s => s, s => s.Box);
            var body = live.ToDictionary(s => s, s => s.Body);
            HashSet<KeyValuePair<IShape, IShape>> before;
            if (!s_Contacts.TryGetValue(suffix, out before)) before = new HashSet<KeyValuePair<IShape, IShape>>();
            var now = new HashSet<KeyValuePair<IShape, IShape>>();
            foreach (var a in live)
            {
                var ba = body[a];
                if (ba == null || !ba.Live) continue;
                foreach (var o in live)
                {
                    var bo = body[o];
                    if (o == a || bo == ba || !Touching(box[a], box[o])) continue;
                    var pair = Pair(a, o);
                    if (now.Contains(pair)) continue;
                    now.Add(pair);
                    bool trigger = a.Trigger || o.Trigger;
                    Vector3 rel = ba.Velocity - (bo != null ? bo.Velocity : Vector3.zero);
                    if (!trigger) { Resolve(a, ba, o, bo); box[a] = a.Box; box[o] = o.Box; }
                    Send(pair, trigger, before.Contains(pair) ? "Stay" : "Enter", suffix, pair.Key == a ? rel : -rel);
                }
            }
            foreach (var pair in before)
                if (!now.Contains(pair) && pair.Key.Live && pair.Value.Live)
                    Send(pair, pair.Key.Trigger || pair.Value.Trigger, "Exit", suffix, Vector3.zero);
            s_Contacts[suffix] = now;
        }

        static KeyValuePair<IShape, IShape> Pair(IShape a, IShape b)
        {
            return ((Object)a).GetInstanceID() < ((Object)b).GetInstanceID() ? new KeyValuePair<IShape, IShape>(a, b) : new KeyValuePair<IShape, IShape>(b, a);
        }

        static bool Touching(Bounds a, Bounds b)
        {
            a.Expand(ContactOffset * 2f);
            return a.Intersects(b);
        }

        // Pushes the dynamic body (or both, half each) out along the axis of least overlap and bounces it; where a sphere
        // or capsule takes part, along the line between the two shapes' nearest points.
        static void Resolve(IShape a, IBody ba, IShape o, IBody bo)
        {
            Bounds A = a.Box, B = o.Box;
            int axis = -1;
            float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float d = Mathf.Min(A.max[i] - B.min[i], B.max[i] - A.min[i]);
                if (d < depth) { depth = d; axis = i; }
            }
            var n = Vector3.zero;
            n[axis] = A.center[axis] < B.center[axis] ? -1f : 1f;
            if (a.Radius > 0f || o.Radius > 0f)
            {
                var pa = a.Nearest(o.Nearest(A.center));
                var line = pa - o.Nearest(pa);
                if (line.sqrMagnitude > 0f) { depth = a.Radius + o.Radius - line.magnitude; n = line.normalized; }
            }
            if (depth <= 0f) return;
            bool da = ba.Dynamic, db = bo != null && bo.Live && bo.Dynamic;
            if (!da && !db) return;
            float share = da && db ? 0.5f : 1f;
            float e = (a.Bounce + o.Bounce) * 0.5f;
            if (da) Push(ba, n, depth * share, e);
            if (db) Push(bo, -n, depth * share, e);
        }

        static void Push(IBody b, Vector3 n, float depth, float bounce)
        {
            b.transform.position += n * depth;
            float vn = Vector3.Dot(b.Velocity, n);
            if (vn < 0f) b.Velocity -= (1f + bounce) * vn * n;
        }

        // rel is the first shape's velocity less the second's; each receiver gets its own less the other's.
        static void Send(KeyValuePair<IShape, IShape> pair, bool trigger, string phase, string suffix, Vector3 rel)
        {
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + suffix;
            To(pair.Key, pair.Value, name, trigger, rel);
            To(pair.Value, pair.Key, name, trigger, -rel);
        }

        // The message goes to the collider's object and to its rigidbody's object.
        static void To(IShape self, IShape other, string name, bool trigger, Vector3 rel)
        {
            object arg = trigger ? other : self.Collision(other, rel);
            var targets = new List<GameObject> { self.gameObject };
            var body = self.Body as Component;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                if (go != null && !go.m_Destroyed) Messages.Send(go, name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
