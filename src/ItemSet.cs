/*
 * Groups other items by id. The constructor keeps the inner text of each elements child as an id
 * string, and OnAllItemsParsed turns the ids into item references in the same order. Elements
 * stays null until that second step runs.
 */
using System.Collections.Generic;
using System.Xml;

public class ItemSet : ItemData {

  private List<string> mElementList;
  private ItemData[] mElements;

  public ItemData[] Elements {
    get { return mElements; }
  }

  public ItemSet(XmlNode node)
    : base(node) {
    // Parse combo set elements ids into list (to be resolved later).
    XmlNode elementNodes = node["elements"];
    mElementList = new List<string>();
    if (elementNodes != null && elementNodes.ChildNodes.Count > 0) {
      XmlNode currNode = elementNodes.FirstChild;
      while (currNode != null) {
        mElementList.Add(currNode.InnerXml);
        currNode = currNode.NextSibling;
      }
    }
  }

  public override void OnAllItemsParsed() {
    base.OnAllItemsParsed();
    // The array has one slot per listed id, so it keeps duplicates and file order.
    mElements = new ItemData[mElementList.Count];
    for (int idx = 0; idx < mElementList.Count; ++idx) {
      mElements[idx] = HdItemDataManager.Instance.GetDataById(mElementList[idx]);
    }
  }
}
