// Stand-in for UnityEngine: Collider and BoxCollider. No physics runs; colliders keep
// their shape and give world bounds for Physics.Raycast.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        // The world-space box around the collider.
        public virtual Bounds bounds
        {
            get { return TransformMath.WorldBounds(transform, Vector3.zero, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public override Bounds bounds
        {
            get { return TransformMath.WorldBounds(transform, center, size); }
        }
    }
}
