// Stand-in for UnityEngine: helper of the stand-in (no Unity counterpart) that works out a transform's
// local-to-world matrix from its local position, rotation and scale up the parent chain.
namespace UnityEngine
{
    internal static class TransformMath
    {
        public static Matrix4x4 LocalToWorld(Transform transform)
        {
            Matrix4x4 m = Matrix4x4.identity;
            for (Transform t = transform; t != null; t = t.parent)
            {
                m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale) * m;
            }
            return m;
        }

        // The world box around a local box (center, size) under the transform.
        public static Bounds WorldBounds(Transform transform, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = LocalToWorld(transform);
            Vector3 half = size * 0.5f;
            Bounds result = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                result.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return result;
        }
    }
}
