/*
 * Holds one world-map event's view settings read from an XML node. These are an id, an animation
 * flag and a style prefab path. When a gameobjects element exists, it also keeps the inner XML of
 * each child as a list of state prefab entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class WorldMapEventViewDataPrefab
{
    #region contructor

    public WorldMapEventViewDataPrefab(System.Xml.XmlNode node)
    {
        _id = HdXmlUtils.GetString(node, "Id", string.Empty);
        _animated = HdXmlUtils.GetBool(node, "is_animated", false);
        
        XmlNode gameObjectsNode = node["gameobjects"];
        
        if(gameObjectsNode != null)
        {
            // Without a gameobjects element the list stays null, so StatePrefab returns null
            // rather than an empty list.
            _statePrefabList = new List<string>();
            
            for (System.Xml.XmlNode stateNode = gameObjectsNode.FirstChild; stateNode != null; stateNode = stateNode.NextSibling)
            {
                // InnerXml keeps any markup inside the child, not only its text.
                _statePrefabList.Add(stateNode.InnerXml);
            }
        }
        
        _stylePrefabPath = HdXmlUtils.GetString(node, "style_prefab", string.Empty);
    }

    #endregion //constructor
        
    #region public properties

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public bool Animated
    {
        get { return _animated; }
        set { _animated = value; }
    }
    
    public List<string> StatePrefab
    {
        get { return _statePrefabList; }
    }

    #endregion //public properties

    #region internal fields
    
    public string _id;
    public List<string> _statePrefabList;
    public string _stylePrefabPath;
    public bool _animated;

    #endregion //internal fields
}
