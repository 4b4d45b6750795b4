// Stand-in for UnityEngine: Camera. Nothing is drawn; the camera keeps its settings and does the
// plain projection maths (view and projection matrices, screen/viewport/world conversions, rays).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity marks this enum with the Flags attribute and also has MotionVectors = 4; here it is a
    /// plain enum with only these three values.
    /// </summary>
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2
    }

    public sealed class Camera : Behaviour
    {
        private bool mCustomWorldToCamera;
        private Matrix4x4 mWorldToCamera;
        private bool mCustomProjection;
        private Matrix4x4 mProjection;
        private float mAspect = -1f;

        public Camera()
        {
            fieldOfView = 60f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
            orthographicSize = 5f;
            rect = new Rect(0f, 0f, 1f, 1f);
        }

        // The camera that is rendering now; the stand-in renders nothing, so none.
        public static Camera current
        {
            get { return null; }
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in allCameras)
                {
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // The enabled cameras on active objects, by depth.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = o as Camera;
                    if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy)
                    {
                        cameras.Add(camera);
                    }
                }
                cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
                return cameras.ToArray();
            }
        }

        public float fieldOfView { get; set; }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; }
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        public float aspect
        {
            get
            {
                if (mAspect > 0f)
                {
                    return mAspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { mAspect = value; }
        }

        private float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
            }
        }

        // World to camera space: the camera looks down its local -z here, as in OpenGL.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (mCustomWorldToCamera)
                {
                    return mWorldToCamera;
                }
                Matrix4x4 cameraToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * cameraToWorld.inverse;
            }
            set
            {
                mWorldToCamera = value;
                mCustomWorldToCamera = true;
            }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (mCustomProjection)
                {
                    return mProjection;
                }
                if (orthographic)
                {
                    float halfWidth = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set
            {
                mProjection = value;
                mCustomProjection = true;
            }
        }

        // Viewport (0..1, z = distance along the view direction) from a world point.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = Mathf.Abs(clip.w) > 1E-12f ? clip.w : 1E-12f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        // The world point at the given viewport x, y and distance z in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 view = ViewportToViewSpace(position.x, position.y, position.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(view);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Matrix4x4 cameraToWorld = cameraToWorldMatrix;
            Vector3 near = cameraToWorld.MultiplyPoint3x4(ViewportToViewSpace(position.x, position.y, nearClipPlane));
            Vector3 far = cameraToWorld.MultiplyPoint3x4(ViewportToViewSpace(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // Camera-space point (z negative in front) on the line through the viewport point, at the
        // given distance along the view direction, found by unprojecting the near and far points.
        private Vector3 ViewportToViewSpace(float vx, float vy, float distance)
        {
            Matrix4x4 inverseProjection = projectionMatrix.inverse;
            float nx = vx * 2f - 1f;
            float ny = vy * 2f - 1f;
            Vector3 a = inverseProjection.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 b = inverseProjection.MultiplyPoint(new Vector3(nx, ny, 1f));
            float dz = b.z - a.z;
            if (Mathf.Abs(dz) < 1E-12f)
            {
                return new Vector3(a.x, a.y, -distance);
            }
            float t = (-distance - a.z) / dz;
            return a + (b - a) * t;
        }

        /// <summary>
        /// Unity's CopyFrom also copies settings this stub lacks, such as clear flags, culling mask
        /// and the other camera's layer; here only the fields listed below and the transform's
        /// position and rotation are copied.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            if (other == null)
            {
                return;
            }
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            targetTexture = other.targetTexture;
            depthTextureMode = other.depthTextureMode;
            mAspect = other.mAspect;
            mCustomProjection = other.mCustomProjection;
            mProjection = other.mProjection;
            mCustomWorldToCamera = other.mCustomWorldToCamera;
            mWorldToCamera = other.mWorldToCamera;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// The body is empty, so nothing is rendered, while Unity renders the camera once with the
        /// given replacement shader.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }

        public bool RenderToCubemap(Cubemap cubemap)
        {
            return RenderToCubemap(cubemap, 63);
        }

        /// <summary>
        /// Only a null cubemap fails; any other gives true without drawing, whereas Unity renders
        /// the faces picked by the mask into the cubemap and returns false when rendering fails.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap, int faceMask)
        {
            if (cubemap == null)
            {
                return false;
            }
            return true;
        }
    }
}
