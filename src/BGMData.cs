/*
 * Stores one music entry read from XML: an id, which several entries may share as a category, and
 * a file path.
 */
using System.Xml;
using UnityEngine;

public class BGMData {

  private string mId;
  private string mFilePath;

  public string Id { get { return mId; } }
  public string FilePath { get { return mFilePath; } }

  public BGMData(XmlNode node) {
    mId = HdXmlUtils.GetString(node, "id", null);
    mFilePath = HdXmlUtils.GetString(node, "path", null);
  }
}
