using UnityEngine;
using System.Xml;
using System.Collections.Generic;

// This class represents is part of the CutSceneSequence data.
// The data has to be in a very specific order in XML so that it 
// is parsed properly
public class CutSceneSequence
{
    private List<CutSceneItem> mItems;
    
    public CutSceneSequence(XmlNode node)
    {
        mItems = new List<CutSceneItem>();
        
        for(XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if(child.Name == "item")
            {
                CutSceneItem item = new CutSceneItem(child);
                mItems.Add(item);
            }
        }
    }
    
    public List<CutSceneItem> Items
    {
        get { return mItems; }
    }
}
