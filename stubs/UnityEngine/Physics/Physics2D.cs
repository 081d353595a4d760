// Stand-in for the Unity engine: 2D physics in the XY plane. Raycasts test the colliders' boxes; rigidbodies
// fall and bounce in the simple simulation of Simulation.cs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Collider2D collider { get { return m_Collider; } }
        public float distance { get; set; }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
    }

    public abstract class Collider2D : Behaviour, Simulation.IShape
    {
        internal static readonly List<Collider2D> s_All = new List<Collider2D>();
        protected Collider2D() { s_All.Add(this); Physics2D.Ensure(); }

        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal abstract Vector2 LocalSize { get; }
        // The box in the XY plane, deep in z so that only x and y count.
        public Bounds bounds
        {
            get
            {
                var b = Simulation.WorldBox(transform.localToWorldMatrix, new Bounds(Vector3.zero, LocalSize));
                b.extents = new Vector3(b.extents.x, b.extents.y, 1e6f);
                return b;
            }
        }

        bool Simulation.IShape.Live { get { return !m_Destroyed && isActiveAndEnabled; } }
        bool Simulation.IShape.Trigger { get { return isTrigger; } }
        float Simulation.IShape.Bounce { get { return sharedMaterial == null ? 0f : sharedMaterial.bounciness; } }
        Bounds Simulation.IShape.Box { get { return bounds; } }
        float Simulation.IShape.Radius { get { return 0f; } }
        Vector3 Simulation.IShape.Nearest(Vector3 p) { return bounds.ClosestPoint(p); }
        Simulation.IBody Simulation.IShape.Body { get { return attachedRigidbody; } }
        object Simulation.IShape.Collision(Simulation.IShape other, Vector3 relativeVelocity) { return new Collision2D((Collider2D)other, relativeVelocity); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 LocalSize { get { return Vector2.one * 2f * radius; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other, Vector2 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public Collider2D collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector2 relativeVelocity { get; }
    }

    public sealed class Rigidbody2D : Component, Simulation.IBody
    {
        internal static readonly List<Rigidbody2D> s_All = new List<Rigidbody2D>();
        public Rigidbody2D() { s_All.Add(this); Physics2D.Ensure(); }

        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        // Linear drag, as Box2D damps: each step divides the velocity by 1 + step x drag.
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>
        /// Sets the transform at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
        /// <summary>
        /// Tests box overlap at the moment of the call, widened by twice Simulation.ContactOffset,
        /// against colliders found under this body. Unity answers from the contacts of the last
        /// physics step.
        /// </summary>
        public bool IsTouching(Collider2D collider)
        {
            var box = collider.bounds;
            box.Expand(Simulation.ContactOffset * 2f);
            return GetComponentsInChildren<Collider2D>().Any(c => c != collider && ((Simulation.IShape)c).Live && c.bounds.Intersects(box));
        }

        bool Simulation.IBody.Live { get { return !m_Destroyed && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Only freezing both axes stops the body here, so FreezePositionX or FreezePositionY alone
        /// holds nothing. Unity holds each frozen axis on its own.
        /// </summary>
        bool Simulation.IBody.Dynamic { get { return !isKinematic && (constraints & RigidbodyConstraints2D.FreezePosition) != RigidbodyConstraints2D.FreezePosition; } }
        Vector3 Simulation.IBody.Velocity { get { return velocity; } set { velocity = value; } }
        Vector3 Simulation.IBody.Gravity { get { return Physics2D.gravity * gravityScale; } }
        float Simulation.IBody.Drag { get { return drag; } }
    }

    public static class Physics2D
    {
        static Physics2D() { Player.AfterFixedUpdate += () => Simulation.Step(Rigidbody2D.s_All, Collider2D.s_All, "2D"); }
        internal static void Ensure() { }

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // Colliders that hold the origin are hit at distance 0; a zero direction finds only those.
        static List<RaycastHit2D> Hits(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            var ray = new Ray(new Vector3(origin.x, origin.y, 0f), new Vector3(direction.x, direction.y, 0f));
            Collider2D.s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in Collider2D.s_All.ToArray())
            {
                if (c.m_GameObject == null || !((Simulation.IShape)c).Live || (Physics.DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                float t;
                if (b.Contains(ray.origin)) t = 0f;
                else if (direction == Vector2.zero || !b.IntersectRay(ray, out t) || t > distance) continue;
                hits.Add(new RaycastHit2D { m_Collider = c, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) { return Hits(origin, direction, distance).FirstOrDefault(); }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            var hits = Hits(origin, direction, distance);
            int n = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }
}
