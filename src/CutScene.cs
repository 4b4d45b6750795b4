/*
 * Holds one cut scene read from XML: its id, a background id and the ordered item sequence parsed
 * from its sequence child.
 */
using UnityEngine;
using System.Xml;
using System.Text;

public class CutScene
{
    private string mId;
    private string mBackgroundId;
    private CutSceneSequence mSequence;

    public CutScene(XmlNode node)
    {
        mId = HdXmlUtils.GetString(node, "id", string.Empty);
        mBackgroundId = HdXmlUtils.GetString(node, "background", string.Empty);
        // The sequence element must exist, because CutSceneSequence walks node.FirstChild
        // directly.
        mSequence = new CutSceneSequence(node["sequence"]);
    }

    public string Id
    {
        get { return mId; }
    }
    
    public string BackgroundId
    {
        get { return mBackgroundId; }
    }
    
    public CutSceneSequence Sequence
    {
        get { return mSequence; }
    }
}
