using UnityEngine;
using System.Xml;
using System.Text;

// This class holds the information for the Cut Scene characters that come
// from the data loaded via Xml

public class CutSceneCharacterData
{
    private string mCharacterId;
    private string mFilePath;
    private string mNameId;
    
    public CutSceneCharacterData(XmlNode node)
    {
        mCharacterId = HdXmlUtils.GetString(node, "id", string.Empty);
        mFilePath = HdXmlUtils.GetString(node, "image", string.Empty);
        mNameId = HdXmlUtils.GetString(node, "display_name", string.Empty);
    }
    
    // <properties>
    public string Id
    {
        get { return mCharacterId; }
    }
    
    public string FilePath
    {
        get { return mFilePath; }
    }
    
    public string DisplayName
    {
        get { return mNameId; }
    }
    // </properties>
}
