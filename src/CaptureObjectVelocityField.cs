/*
 * Per-object half of the velocity-buffer motion blur: while enabled the component is registered
 * with VelocityFieldMotionBlur, keeps its world matrix for the current and previous frame, and
 * lets the camera swap its materials for a velocity-capture material. PreMotionRender and
 * PostMotionRender must run as a pair around the camera's velocity render, because the first saves
 * the materials that the second puts back.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Motion Blur/Object Velocity Capture")]
public class CaptureObjectVelocityField : MonoBehaviour
{
    Material m_VelocityCaptureMaterial;

    Material[] m_OldMaterials;

    Matrix4x4 m_ModelMatrix;

    Matrix4x4 m_prevModelMatrix;

    /// <summary>
    /// Makes the first LateUpdate copy the current matrix into both slots, so the object shows no
    /// motion on its first frame; Reset sets it again.
    /// </summary>
    bool m_FirstTime = true;

    public void Reset()
    {
        m_FirstTime = true;
    }

    void OnEnable()
    {
        // Without a renderer there are no materials to swap, so the component turns itself off and
        // never registers.
        if (renderer == null)
        {
            Debug.LogError("Object " + name + " does not have a renderer");
            enabled = false;
            return;
        }

        m_prevModelMatrix = transform.localToWorldMatrix;

        m_VelocityCaptureMaterial = new Material(VelocityFieldMotionBlur.VelocityCaptureShader);

        VelocityFieldMotionBlur.RegisterObject(this);
    }

    void OnDisable()
    {
        if (m_VelocityCaptureMaterial != null)
        {
            DestroyImmediate(m_VelocityCaptureMaterial);
            m_VelocityCaptureMaterial = null;
        }

        VelocityFieldMotionBlur.DeregisterObject(this);
    }

    void LateUpdate()
    {
        if (m_FirstTime)
        {
            m_FirstTime = false;
            m_ModelMatrix = transform.localToWorldMatrix;
            m_prevModelMatrix = m_ModelMatrix;
        }
        else
        {
            // Shifting before reading leaves last frame's transform in m_prevModelMatrix.
            m_prevModelMatrix = m_ModelMatrix;
            m_ModelMatrix = transform.localToWorldMatrix;
        }        
    }

    public void PreMotionRender(ref Matrix4x4 PREV_V, ref Matrix4x4 PREV_VP)
    {
        m_OldMaterials = renderer.materials;

        renderer.material = m_VelocityCaptureMaterial;

        // Last frame's view and view-projection times last frame's model matrix place each vertex
        // where it was one frame ago.
        Matrix4x4 PREV_MV = PREV_V * m_prevModelMatrix;
        Matrix4x4 PREV_MVP = PREV_VP * m_prevModelMatrix;

        m_VelocityCaptureMaterial.SetMatrix("_PREV_MV", PREV_MV);
        m_VelocityCaptureMaterial.SetMatrix("_PREV_MVP", PREV_MVP);        
    }

    public void PostMotionRender()
    {
        renderer.materials = m_OldMaterials;
    }
}
