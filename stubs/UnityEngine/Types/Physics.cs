// Stand-in for UnityEngine: Ray, RaycastHit, Plane, LayerMask and Physics. No physics simulation:
// Physics.Raycast tests the ray against the world bounds of the enabled colliders in the scene.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 mOrigin;
        private Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            mOrigin = origin;
            mDirection = direction.normalized;
        }

        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return mOrigin + mDirection * distance;
        }

        public override string ToString()
        {
            return string.Format("Origin: {0}, Dir: {1}", mOrigin, mDirection);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct Plane
    {
        private Vector3 mNormal;
        private float mDistance;

        public Plane(Vector3 inNormal, float d)
        {
            mNormal = inNormal.normalized;
            mDistance = d;
        }

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            mDistance = -Vector3.Dot(mNormal, inPoint);
        }

        public float GetDistanceToPoint(Vector3 inPt)
        {
            return Vector3.Dot(mNormal, inPt) + mDistance;
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float denom = Vector3.Dot(ray.direction, mNormal);
            float num = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (Mathf.Approximately(denom, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = num / denom;
            return enter > 0f;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> msNames = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        // The built-in layers keep their numbers; each other name the game asks for gets the next
        // free user layer (8..31), the same number every time.
        public static int NameToLayer(string layerName)
        {
            // Unlike Unity, which returns -1 for a name no layer carries, this stub assigns a new
            // layer to each unknown name until all 32 are used.
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = msNames.IndexOf(layerName);
            if (index >= 0)
            {
                return index;
            }
            if (msNames.Count >= 32)
            {
                return -1;
            }
            msNames.Add(layerName);
            return msNames.Count - 1;
        }
    }

    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = new RaycastHit();
            if (hits.Length == 0)
            {
                return false;
            }
            hitInfo = hits[0];
            return true;
        }

        // Every enabled collider on an active object whose layer is in the mask and whose world
        // bounds the ray enters within the distance, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Object[] colliders = Object.FindObjectsOfType(typeof(Collider));
            foreach (Object o in colliders)
            {
                Collider collider = o as Collider;
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                float enter;
                if (collider.bounds.IntersectRay(ray, out enter) && enter <= distance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = collider;
                    hit.distance = enter;
                    hit.point = ray.GetPoint(enter);
                    // Unity reports the surface normal at the hit. This stub always gives the
                    // reverse of the ray direction, whichever face of the bounds was entered.
                    hit.normal = -ray.direction;
                    hits.Add(hit);
                }
            }
            // Unity returns RaycastAll hits in no set order. This stub sorts them by distance, and
            // Raycast relies on that order to return the nearest hit first.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
