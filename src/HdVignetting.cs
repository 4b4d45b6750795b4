/*
 * Instantiates a vignetting prefab under the UI's center anchor on Awake and keeps it hidden, then
 * mirrors this component's enabled state onto it and destroys it with the component.
 */
using System;
using UnityEngine;

public class HdVignetting : MonoBehaviour
{
    [SerializeField]
    [ReadOnlyObject("Vignetting Object")]
    private GameObject m_vignettingObject;

    void Awake()
    {
        m_vignettingObject = HdResources.Instantiate<GameObject>("Core/Prefabs/Hud/Vignetting");
        Utils.SetParent(m_vignettingObject.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);

        if (m_vignettingObject != null)
        {
            // Stays hidden until OnEnable, which runs after Awake, shows it.
            m_vignettingObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        if (m_vignettingObject != null)
        {
            m_vignettingObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (m_vignettingObject != null)
        {
            m_vignettingObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (m_vignettingObject != null)
        {
            UnityEngine.Object.Destroy(m_vignettingObject);
        }
    }
}
