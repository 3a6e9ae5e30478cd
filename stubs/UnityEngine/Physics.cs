// Stand-in for the Unity engine's physics: box colliders, and raycasts against them.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get { return new Bounds(transform.position + Vector3.Scale(center, transform.localScale), Vector3.Scale(size, transform.localScale)); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider of a live, active object; as in Unity, a collider that holds
        /// the ray's origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            Ray ray = new Ray(origin, direction);
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Bounds b = c.bounds;
                float d;
                if (!c.enabled || b.Contains(origin) || !b.IntersectRay(ray, out d) || d > maxDistance || (found && d >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c };
                found = true;
            }
            return found;
        }
    }
}
