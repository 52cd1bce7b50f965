// Stand-in for the Unity engine (no physics simulation): colliders, the character controller and the rigid body.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// The trigger flag can only be read here, unlike Unity, where isTrigger can also be set
        /// from code.
        /// </summary>
        public bool isTrigger => m_IsTrigger;
        public Bounds bounds => WorldBounds(transform.localToWorldMatrix);

        internal abstract Bounds WorldBounds(Matrix4x4 m);

        /// <summary>
        /// The capsule is always upright along the local Y axis here, unlike Unity's
        /// CapsuleCollider, whose direction can also lay it along X or Z.
        /// </summary>
        internal static Bounds Capsule(Matrix4x4 m, Vector3 center, float radius, float height)
            => Physics.ToWorld(m, new Bounds(center, new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius)));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Bounds WorldBounds(Matrix4x4 m) => Physics.ToWorld(m, new Bounds(m_Center, m_Size));
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        internal override Bounds WorldBounds(Matrix4x4 m)
        {
            float s = Math.Max(m.MultiplyVector(Vector3.right).magnitude, Math.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude));
            return new Bounds(m.MultiplyPoint3x4(m_Center), Vector3.one * (2f * m_Radius * s));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;

        internal override Bounds WorldBounds(Matrix4x4 m) => Capsule(m, m_Center, m_Radius, m_Height);
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        internal override Bounds WorldBounds(Matrix4x4 m)
            => m_Mesh != null ? Physics.ToWorld(m, m_Mesh.bounds) : new Bounds(m.MultiplyPoint3x4(Vector3.zero), Vector3.zero);
    }

    /// <summary>
    /// Move returns nothing here, unlike Unity, where CharacterController.Move returns
    /// CollisionFlags.
    /// </summary>
    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        internal override Bounds WorldBounds(Matrix4x4 m) => Capsule(m, m_Center, m_Radius, m_Height);

        // Moves without collision, but a foot that goes down through the top of another object's
        // solid collider stands on it: the ground.
        public void Move(Vector3 motion)
        {
            float before = bounds.min.y;
            transform.position += motion;
            Bounds b = bounds;
            foreach (Collider c in Physics.Colliders(Physics.AllLayers))
            {
                Bounds o = c.bounds;
                if (!c.isTrigger && c.transform.root != transform.root && before >= o.max.y - 0.01f && b.min.y < o.max.y &&
                    b.center.x >= o.min.x && b.center.x <= o.max.x && b.center.z >= o.min.z && b.center.z <= o.max.z)
                {
                    transform.position += new Vector3(0f, o.max.y - b.min.y, 0f);
                    b = bounds;
                }
            }
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] Vector3 m_Velocity;

        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

        // No simulation: the force only changes the held velocity (over one 0.02 s physics step).
        public void AddForce(Vector3 force)
        {
            if (!m_IsKinematic) m_Velocity += force * (0.02f / m_Mass);
        }
    }
}
