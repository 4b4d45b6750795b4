using UnityEngine;
using System.Xml;
using System.Text;

// This class holds the background image information loaded from XML
public class CutSceneBgData
{
    private string mId;
    private string mFilePath;
    
    public CutSceneBgData(XmlNode node)
    {
        mId = HdXmlUtils.GetString(node, "id", string.Empty);
        mFilePath = HdXmlUtils.GetString(node, "file_path", string.Empty);
    }

    public string Id
    {
        get { return mId; }
    }
    
    public string FilePath
    {
        get { return mFilePath; }
    }
}
