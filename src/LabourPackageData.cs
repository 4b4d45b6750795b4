/*
 * Read-only record of one labour package from XML: id, description, bundle name, mission path and
 * image path, each defaulting to empty. It also keeps the 1-based number
 * HdLabourPackageDataManager assigns.
 */
using System.Xml;

public class LabourPackageData
{
    public LabourPackageData(XmlNode node,int index)
    {
        mLabourIndex = index;
        mLabourId = HdXmlUtils.GetString(node, "id", string.Empty);
        mLabourDesc = HdXmlUtils.GetString(node, "desc", string.Empty);
        mPackageName = HdXmlUtils.GetString(node, "bundle_name", string.Empty);
        // The manager passes this through GameUtils.getConfigPath to load the package's mission
        // file, and it does so even when the path is empty.
        mMissionPath = HdXmlUtils.GetString(node, "mission_path", string.Empty);
        mImagePath = HdXmlUtils.GetString(node, "image_path", string.Empty);

    }

    public string LabourId { get { return mLabourId; } }
    public string LabourDesc { get { return mLabourDesc; } }
    public string MissionPath { get { return mMissionPath; } }
    public string ImagePath { get { return mImagePath; } }
    public string PackageName { get { return mPackageName; } }
    public int Index { get { return mLabourIndex; } }
    
    #region Private Members

    private int mLabourIndex;
    private string mLabourId;
    private string mLabourDesc;
    private string mMissionPath;
    private string mPackageName;
    private string mImagePath;
    #endregion
}
