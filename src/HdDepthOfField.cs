/*
 * Depth-of-field image effect: the camera is asked for a depth texture, the frame is blurred into
 * a half-size temporary texture, and the DoF material blends the source with that blurred copy
 * using the focus value. A debug setting can switch the component off each time it is enabled.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Depth of Field")]
public class HdDepthOfField : MonoBehaviour
{
    #region Public Interface
    public float Focus
    {
        get
        {
            return m_focus;
        }
        set
        {
            m_focus = value;
        }
    }

    public Material DoFMaterial
    {
        set
        {
            m_material = value;
        }
    }

    public Material BlurMaterial
    {
        set
        {
            m_blurMaterial = value;
        }
    }
    #endregion Public Interface

    #region Private Members
    void Start()
    {
        this.camera.depthTextureMode = DepthTextureMode.Depth;
    }

    void OnEnable()
    {
        if (Singleton<DebugSettings>.Instance.Settings.GetBool("ForceDoFOff").Value)
        {
            enabled = false;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // A zero focus or a non-positive iteration count copies the frame unchanged; the Focus
        // setter can bring focus below the inspector's 1 to 75 range to reach this.
        if (m_numIterations <= 0 || m_focus <= 0f)
        {
            Graphics.Blit(source, destination);
            return;
        }

        m_material.SetFloat("focus", m_focus);

        // A 1280x720 source gives 640x360; the texture is released only after the final blit that
        // samples it as _BlurredTex.
        RenderTexture blurTexture = RenderTexture.GetTemporary(source.width / 2, source.height / 2);

        HdUtils.PingPongRenderTextures(m_blurMaterial, 0, source, 2, blurTexture, m_numIterations);
        m_material.SetTexture("_BlurredTex", blurTexture);

        Graphics.Blit(source, destination, m_material);
        RenderTexture.ReleaseTemporary(blurTexture);
    }

    [SerializeField]
    [ReadOnlyObject("DoF Material")]
    private Material m_material;

    [SerializeField]
    [ReadOnlyObject("Blur Material")]
    private Material m_blurMaterial;

    [SerializeField]
    [Range(1f, 75f)]
    private float m_focus;

    [SerializeField]
    private int m_numIterations = 1;
    #endregion Private Members
}
