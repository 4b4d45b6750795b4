/*
 * Full-screen bloom: each frame the source is blurred into a quarter-size temporary texture, which
 * the bloom material combines with the source. The strength comes from a scene object named
 * BloomConfig when the component is enabled, or is zero if no such object exists.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("HdBloom")]
public class HdBloom : MonoBehaviour
{
    [SerializeField]
    [Range(0f, 1f)]
    private float m_bloomStrength;

    public float BloomStrength
    {
        set
        {
            m_bloomStrength = value;
        }
    }

    [SerializeField]
    [ReadOnlyObject("Bloom Material")]
    private Material m_material;

    [SerializeField]
    [ReadOnlyObject("Blur Material")]
    private Material m_blurMaterial;

    [SerializeField]
    private int m_numIterations = 1;

    void OnEnable()
    {
        var bloomObject = GameObject.Find("BloomConfig");
        if (bloomObject != null)
        {
            m_bloomStrength = bloomObject.GetComponent<BloomConfigObject>().BloomStrength;
        }
        else
        {
            m_bloomStrength = 0f;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        m_material.SetFloat("bloomStrength", m_bloomStrength);

        // Integer division, so a 1920x1080 source gives a 480x270 texture.
        RenderTexture bloomTexture = RenderTexture.GetTemporary(source.width / 4, source.height / 4);

        HdUtils.PingPongRenderTextures(m_blurMaterial, 0, source, 4, bloomTexture, m_numIterations);
        m_material.SetTexture("_BloomTex", bloomTexture);

        Graphics.Blit(source, destination, m_material, 0);
        // Released only after the final blit, which still samples it through _BloomTex.
        RenderTexture.ReleaseTemporary(bloomTexture);
    }
}
