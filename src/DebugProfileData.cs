/*
 * Holds one debug profile read from an XML node. Its name, file path and description are each
 * taken by key, with string.Empty passed as the fallback.
 */
using System.Xml;

public class DebugProfileData 
{
    private string mName;
    private string mFilePath;
    private string mDescription;

    public DebugProfileData(XmlNode node)
    {
        this.mName = HdXmlUtils.GetString(node, "name", string.Empty);
        this.mFilePath = HdXmlUtils.GetString(node, "path", string.Empty);
        this.mDescription = HdXmlUtils.GetString(node, "desc", string.Empty);
    }

    public string Name { get { return this.mName; } }
    public string FilePath { get { return this.mFilePath; } }
    public string Description { get { return this.mDescription; } }
}
