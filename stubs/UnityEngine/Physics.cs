// Stand-in for the Unity engine (UnityEngine): layers, colliders, rigidbodies and the physics
// queries. Overlap queries return the active colliders on the masked layers whose position lies in
// the shape; the world has no ground, so a raycast finds nothing. Contacts are played by the host
// with GameObject.SendMessage("OnTriggerEnter", collider).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "Player", "Water", "UI", "Props", "HelmetVisor", "Room", "InteractableObject",
            "Foliage", "Colliders", "PhysicsObject", "Triggers", "MapRadar", "NavigationSurface", "RoomLight", "Anomaly", "LineOfSight", "Enemies",
        };

        public static int GetMask(params string[] layerNames) => layerNames.Select(n => Array.IndexOf(layers, n)).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public static class Physics
    {
        /// <summary>
        /// queryTriggerInteraction is not used here, unlike in Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Inside(layerMask, p => Vector3.Distance(p, position) <= radius);

        /// <summary>
        /// orientation is ignored, so the box is always axis-aligned, unlike Unity's.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
            => Inside(layerMask, p => Math.Abs(p.x - center.x) <= halfExtents.x && Math.Abs(p.y - center.y) <= halfExtents.y && Math.Abs(p.z - center.z) <= halfExtents.z);

        static Collider[] Inside(int layerMask, Func<Vector3, bool> contains)
            => Component.InScene().OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0 && contains(c.transform.position)).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new(1, 1, 1);
    }

    public class Collider2D : Behaviour { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        /// <summary>
        /// The force is added to velocity as it is, while Unity rotates it into world space and
        /// applies it according to mode and mass.
        /// </summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += force;
    }

    public class Rigidbody2D : Component { }
}
