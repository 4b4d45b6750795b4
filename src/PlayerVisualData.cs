/*
 * Reads two blob-shadow resource paths and two equipment colour animation names from an XML node.
 * The shadow properties call Resources.Load with the stored path on every access, without caching.
 * The `as` cast yields null when nothing is found at the path or the asset is not a GameObject.
 */
using System.Xml;
using UnityEngine;

public class PlayerVisualData
{
    public string _leftBlobShadow;
    public string _rightBlobShadow;
    public string _equipamentColorAnimation;
    public string _equipamentDefaultColorAnimation;

    public PlayerVisualData(XmlNode node)
    {
        _leftBlobShadow = HdXmlUtils.GetString(node, "left_blob_shadow", string.Empty);
        _rightBlobShadow = HdXmlUtils.GetString(node, "right_blob_shadow", string.Empty);
        _equipamentColorAnimation = HdXmlUtils.GetString(node, "equipament_color_animation", string.Empty);
        _equipamentDefaultColorAnimation = HdXmlUtils.GetString(node, "equipament_default_color_animation", string.Empty);
    }

    public GameObject LeftBlobShadow
    {
        get { return Resources.Load(_leftBlobShadow) as GameObject; }
    }

    public GameObject RightBlobShadow
    {
        get { return Resources.Load(_rightBlobShadow) as GameObject; }
    }

    public string EquipamentColorAnimation
    {
        get { return _equipamentColorAnimation; }
    }

    public string EquipamentDefaultColorAnimation
    {
        get { return _equipamentDefaultColorAnimation; }
    }
}
