// Stands in for Unity's colliders and physics queries: colliders keep their size and offset and report their bounds in the world; no ray ever hits anything.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Transform transform { get; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual Bounds bounds { get { return new Bounds(WorldPoint(offset), Vector3.zero); } }

        protected Vector3 WorldPoint(Vector2 local)
        {
            return transform.position + Vector3.Scale(local, transform.lossyScale);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(WorldPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }
}
