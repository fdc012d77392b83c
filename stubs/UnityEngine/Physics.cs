// Stand-in for the Unity engine's 2D physics, without motion: colliders, a point raycast into the
// screen, and the bodies and contacts that the game's scripts read. Contacts come from the host
// (PlayerLoop.Contact), as the physics engine would report them.
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector2 Center => transform.position;
        internal virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override Vector2 Center => transform.TransformPoint(offset);

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = Center;
            return Mathf.Abs(point.x - center.x) <= Mathf.Abs(size.x * scale.x) / 2 && Mathf.Abs(point.y - center.y) <= Mathf.Abs(size.y * scale.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>With the direction the game passes (into the screen): the enabled collider on the mask's layers that holds the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = PlayerLoop.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>())
                .FirstOrDefault(c => c.Alive && c.enabled && c.Contains(origin));
            return new RaycastHit2D { collider = hit, point = origin };
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        public float angularVelocity;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => velocity += force;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
    }
}
