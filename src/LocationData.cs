/*
 * Read-only location record read from an XML node: id, 2D coordinate, display name and icon path.
 * Missing strings default to empty and a missing coordinate to Vector2.zero.
 */
using System.Xml;
using UnityEngine;

public class LocationData 
{
    public LocationData(XmlNode node)
    {
        mId = HdXmlUtils.GetString(node, "id", string.Empty);
        mCoordinates = HdXmlUtils.GetVector2(node, "coordinate", Vector2.zero);
        mDisplayName = HdXmlUtils.GetString(node, "display_name", string.Empty);
        mIconPath = HdXmlUtils.GetString(node, "icon", string.Empty);
    }

    public string LocationId { get { return mId; } }

    public Vector2 Coordinates { get { return mCoordinates; } }

    public string DisplayName { get { return mDisplayName; } }

    public string IconPath { get { return mIconPath; } }

    #region Private Member

    private string mId;
    private Vector2 mCoordinates;
    private string mDisplayName;
    private string mIconPath;
    
    #endregion
}
