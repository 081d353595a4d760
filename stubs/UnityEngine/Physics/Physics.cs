// Stand-in for the Unity engine: 3D physics. Raycasts and overlaps test the colliders' boxes (a sphere or
// capsule counts as its bounding box); rigidbodies fall and bounce in the simple simulation of Simulation.cs,
// where a sphere or capsule is round.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public struct LayerMask
    {
        static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        // The project's own layer names are not known here: only the built-in layers have numbers.
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Builtin, layerName); }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
    }

    public partial class Collider : Component, Simulation.IShape
    {
        internal static readonly List<Collider> s_All = new List<Collider>();
        public Collider() { s_All.Add(this); Physics.Ensure(); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        PhysicMaterial m_Material;
        [System.NonSerialized] bool m_OwnMaterial;
        // As in the engine, material is this collider's own copy of the shared one.
        public PhysicMaterial material
        {
            get
            {
                if (!m_OwnMaterial) { m_Material = m_Material == null ? new PhysicMaterial() : Instantiate(m_Material); m_OwnMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The shape in local space, as a box.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds { get { return Simulation.WorldBox(transform.localToWorldMatrix, LocalBox); } }
        // A round shape's radius (scaled by the largest axis) and core, for the simulation's contacts; a box has none.
        internal virtual float Radius { get { return 0f; } }
        internal virtual Vector3 Nearest(Vector3 p) { return bounds.ClosestPoint(p); }
        internal float Scaled(float r) { var s = transform.lossyScale; return r * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        internal bool Live { get { return !m_Destroyed && enabled && gameObject.activeInHierarchy; } }

        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var m = transform.worldToLocalMatrix;
            var local = new Ray(m.MultiplyPoint3x4(ray.origin), m.MultiplyVector(ray.direction));
            float t;
            if (!LocalBox.IntersectRay(local, out t) || t < 0f) return false;
            var p = transform.TransformPoint(local.GetPoint(t));
            float d = Vector3.Distance(ray.origin, p);
            if (d > maxDistance) return false;
            hit = new RaycastHit { m_Collider = this, point = p, distance = d };
            return true;
        }

        bool Simulation.IShape.Live { get { return Live; } }
        bool Simulation.IShape.Trigger { get { return isTrigger; } }
        float Simulation.IShape.Bounce { get { return m_Material == null ? 0f : m_Material.bounciness; } }
        Bounds Simulation.IShape.Box { get { return bounds; } }
        float Simulation.IShape.Radius { get { return Radius; } }
        Vector3 Simulation.IShape.Nearest(Vector3 p) { return Nearest(p); }
        Simulation.IBody Simulation.IShape.Body { get { return attachedRigidbody; } }
        object Simulation.IShape.Collision(Simulation.IShape other, Vector3 relativeVelocity) { return new Collision((Collider)other, relativeVelocity); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * 2f * radius); } }
        internal override float Radius { get { return Scaled(radius); } }
        internal override Vector3 Nearest(Vector3 p) { return transform.TransformPoint(center); }
    }

    // The engine's default capsule: radius 0.5, height 2, along y.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }
        internal override float Radius { get { return Scaled(radius); } }
        internal override Vector3 Nearest(Vector3 p)
        {
            var half = Vector3.up * Mathf.Max(height * 0.5f - radius, 0f);
            Vector3 top = transform.TransformPoint(center + half), axis = transform.TransformPoint(center - half) - top;
            return top + axis * (axis.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - top, axis) / axis.sqrMagnitude) : 0f);
        }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 relativeVelocity { get; }
    }

    public class Rigidbody : Component, Simulation.IBody
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();
        public Rigidbody() { s_All.Add(this); Physics.Ensure(); }

        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        /// <summary>
        /// Sets the transform at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        /// <summary>
        /// Velocity changes at once, with no mass dividing the force, so Force acts as Acceleration
        /// and Impulse as VelocityChange: if fixedDeltaTime is 0.02, Force (0, 10, 0) adds (0, 0.2,
        /// 0). A kinematic body is changed too. Unity divides Force and Impulse by the mass,
        /// ignores kinematic bodies and applies the force in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }

        bool Simulation.IBody.Live { get { return !m_Destroyed && gameObject.activeInHierarchy; } }
        bool Simulation.IBody.Dynamic { get { return !isKinematic; } }
        Vector3 Simulation.IBody.Velocity { get { return velocity; } set { velocity = value; } }
        Vector3 Simulation.IBody.Gravity { get { return useGravity ? Physics.gravity : Vector3.zero; } }
        float Simulation.IBody.Drag { get { return 0f; } }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        static Physics() { Player.AfterFixedUpdate += () => Simulation.Step(Rigidbody.s_All, Collider.s_All, ""); }
        internal static void Ensure() { }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Live(layerMask))
            {
                RaycastHit h;
                if (c.Raycast(ray, maxDistance, out h)) hits.Add(h);
            }
            return hits.OrderBy(h => h.distance).ToList();
        }
        static IEnumerable<Collider> Live(int layerMask)
        {
            Collider.s_All.RemoveAll(c => c.m_Destroyed);
            return Collider.s_All.Where(c => c.m_GameObject != null && c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }
        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers) { return Hits(ray, maxDistance, layerMask).Count > 0; }
        /// <summary>
        /// Results come sorted nearest first, while Unity does not promise any order for
        /// RaycastNonAlloc.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Hits(ray, maxDistance, layerMask), results);
        }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = -1)
        {
            var box = Simulation.WorldBox(Matrix4x4.TRS(center, orientation, Vector3.one), new Bounds(Vector3.zero, halfExtents * 2f));
            return Fill(Live(layerMask).Where(c => c.bounds.Intersects(box)).ToList(), results);
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1)
        {
            return Fill(Live(layerMask).Where(c => Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToList(), results);
        }
    }
}
