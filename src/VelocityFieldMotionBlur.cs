/*
 * Camera image effect for per-object motion blur. Enabled CaptureObjectVelocityField components
 * add themselves to a static list; each frame OnRenderImage updates the current and previous view
 * matrices, lets every listed object swap in the capture material with its previous-frame
 * matrices, renders a hidden copy of the camera with the capture shader into a velocity texture,
 * restores the objects, and blits the frame through the blur material, which reads that texture as
 * _Velocity. With no listed objects the frame is copied unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("TALLALOR/Motion Blur/Velocity Buffer Motion Blur")]
public class VelocityFieldMotionBlur : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance of this effect and created on the first registration.
    /// </summary>
    static private List<CaptureObjectVelocityField> g_BlurredObjects;

    static private Shader g_VelocityCaptureShader = null;

    static public Shader VelocityCaptureShader
    {
        get
        {
            if (g_VelocityCaptureShader == null)
                g_VelocityCaptureShader = Shader.Find("Zenmetor/Motion Blur/Capture Object Velocity Field");
            return g_VelocityCaptureShader;
        }
    }

    static public void RegisterObject(CaptureObjectVelocityField obj)
    {
        if (g_BlurredObjects == null)
        {
            g_BlurredObjects = new List<CaptureObjectVelocityField>();
        }

        // No duplicate check is made; each Remove in DeregisterObject drops one occurrence.
        g_BlurredObjects.Add(obj);
    }

    static public void DeregisterObject(CaptureObjectVelocityField obj)
    {
        if (g_BlurredObjects != null)
        {
            g_BlurredObjects.Remove(obj);
        }
    }

    [SerializeField]
    Shader m_blurShader;

    [SerializeField]
    float m_blurScale = 1.0f;

    [SerializeField]
    int m_velocityBufferDownsampleBy = 1;

    [SerializeField]
    bool m_debugVelocityBuffer = false;

    bool m_LastBlurEqualSampleWeighting = false;

    bool m_LastVelocityPerspectiveCorrection = false;

    bool m_LastStretchBlurredGeometry;

    private Camera m_Camera;

    private Camera m_VelocityCamera;

    private Material m_Material;

    private RenderTexture m_VelocityField;

    bool m_FirstTime = true;

    Matrix4x4 m_View;

    Matrix4x4 m_ViewProjection;

    Matrix4x4 m_PrevView;

    Matrix4x4 m_PrevViewProjection;

    public void Reset()
    {
        m_FirstTime = true;
    }

    void Awake()
    {
        if (m_blurShader == null)
            m_blurShader = Shader.Find("TALLALOR/Motion Blur/Velocity Field Motion Blur");

        m_Camera = camera;
    }

    void OnEnable()
    {
        if (m_blurShader == null)
        {
            enabled = false;
            return;
        }

        // Recreated on each enable and destroyed in OnDisable, together with the hidden camera and
        // the velocity texture.
        m_Material = new Material(m_blurShader);

        GameObject go = new GameObject(name + "__Velocity Camera__", new System.Type[] { typeof(Camera) });
        // Hidden, not saved with the scene and not editable, since it is rebuilt on every enable.
        go.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave | HideFlags.NotEditable;

        m_VelocityCamera = go.camera;
        // Disabled so it renders only through the explicit RenderWithShader call in OnRenderImage.
        m_VelocityCamera.enabled = false;

        // Turning on capture components that were off runs their OnEnable, which registers them in
        // the shared list.
        CaptureObjectVelocityField[] captureObjects = Resources.FindObjectsOfTypeAll<CaptureObjectVelocityField>();

        foreach (CaptureObjectVelocityField v in captureObjects)
        {
            v.enabled = true;
        }
    }

    void OnDisable()
    {
        if (m_Material != null)
        {
            DestroyImmediate(m_Material);
            m_Material = null;
        }

        if (m_VelocityCamera != null)
        {
            DestroyImmediate(m_VelocityCamera.gameObject);
            m_VelocityCamera = null;
        }

        if (m_VelocityField != null)
        {
            // A texture still bound as the active target is unbound before it is destroyed.
            if (m_VelocityField == RenderTexture.active)
            {
                RenderTexture.active = null;
            }
            DestroyImmediate(m_VelocityField);
            m_VelocityField = null;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        int objectCount = 0;
        // The count is read once and reused by both loops, so the same objects get PreMotionRender
        // and PostMotionRender.
        if (g_BlurredObjects == null || (objectCount = g_BlurredObjects.Count) == 0)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // Rebuilt when missing or when the source size changes; a 1920x1080 source with a divisor
        // of 2 needs 960x540.
        if (m_VelocityField == null || ((source.width / m_velocityBufferDownsampleBy) != m_VelocityField.width) || ((source.height / m_velocityBufferDownsampleBy) != m_VelocityField.height))
        {
            if (m_VelocityField != null)
            {
                DestroyImmediate(m_VelocityField);
            }
            m_VelocityField = new RenderTexture(source.width/m_velocityBufferDownsampleBy, source.height / m_velocityBufferDownsampleBy, 16, RenderTextureFormat.ARGB32);
            m_VelocityField.filterMode = FilterMode.Bilinear;
            // The material keeps the texture reference, so it is bound again only when a new
            // texture is made.
            m_Material.SetTexture("_Velocity", m_VelocityField);
        }

        // On the first frame previous and current matrices are equal, so camera motion adds no
        // velocity.
        if (m_FirstTime)
        {
            m_View = m_Camera.worldToCameraMatrix;
            // Converted to the GPU's projection convention for rendering into a texture and
            // multiplied by the view, so it maps world space straight to clip space.
            m_ViewProjection = GL.GetGPUProjectionMatrix(m_Camera.projectionMatrix, true) * m_View;
            m_PrevView = m_View;
            m_PrevViewProjection = m_ViewProjection;
            m_FirstTime = false;
        }
        else
        {
            // The old current matrices become the previous ones before the new ones are read.
            m_PrevView = m_View;
            m_PrevViewProjection = m_ViewProjection;
            m_View = m_Camera.worldToCameraMatrix;
            m_ViewProjection = GL.GetGPUProjectionMatrix(m_Camera.projectionMatrix, true) * m_View;            
        }

        for (int i = 0; i < objectCount; ++i)
        {
            g_BlurredObjects[i].PreMotionRender(ref m_PrevView, ref m_PrevViewProjection);
        }

        // Copying the main camera each frame keeps position, projection and culling in step before
        // the target is redirected.
        m_VelocityCamera.CopyFrom(m_Camera);
        // This colour is what the velocity texture holds wherever no object draws.
        m_VelocityCamera.backgroundColor = new Color(127f / 255f, .500f, 127f / 255f, .5f);
        m_VelocityCamera.targetTexture = m_VelocityField;

        m_VelocityCamera.RenderWithShader(VelocityCaptureShader, "RenderType");
        // Cleared so the hidden camera does not keep the velocity texture as its target.
        m_VelocityCamera.targetTexture = null;

        // Restores each object's own materials after the capture render.
        for (int i = 0; i < objectCount; ++i)
        {
            g_BlurredObjects[i].PostMotionRender();
        }

        if (m_debugVelocityBuffer)
        {
            // Debug mode shows the raw velocity texture instead of the blurred frame.
            Graphics.Blit((Texture)m_VelocityField, destination);
        }
        else
        {
            m_Material.SetFloat("_BlurScale", m_blurScale);
            Graphics.Blit(source, destination, m_Material);
        }        
    }
}
