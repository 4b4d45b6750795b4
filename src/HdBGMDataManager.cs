/*
 * Loads the music catalogue from an XML text asset into a list of entries and then initializes the
 * sound manager. Entries are grouped by id, which acts as a category, and each getter picks a
 * random file path from one category. The gameplay getter first checks whether the bundle holding
 * the third gameplay category is already in the local cache manifest and falls back to the first
 * category otherwise. Loading appends to the list, so Clear must run before a reload or each entry
 * is stored twice.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HdBGMDataManager : Singleton<HdBGMDataManager> {

  private List<BGMData> mBGMDataList;
  public List<BGMData> DataList {
    get { return mBGMDataList; }
  }

  public HdBGMDataManager() {
    mBGMDataList = new List<BGMData>();
  }

  public void OnDataLoaded(System.Object assetData, string assetPath, string assetID) {
    TextAsset bgmDataAsset = assetData as TextAsset;
    HdXmlReader reader = new HdXmlReader(bgmDataAsset, assetPath);
    XmlDocument doc = reader.GetDoc();
    ParseObjects(doc["music"]);

    // The sound manager is initialized only after parsing, so it sees the full music list.
    Singleton<SoundManager>.Instance.Initialize();
  }
  public void Clear() {
    mBGMDataList.Clear();
  }

  /// <summary>
  /// The loop does not stop at the first hit, so if several entries share the id the last one in
  /// file order is returned; null when none match.
  /// </summary>
  public BGMData GetDataById(string id) {
    BGMData bgm = null;
    foreach (BGMData bgmIt in mBGMDataList) {
      if (bgmIt.Id == id) {
        bgm = bgmIt;
      }
    }
    return bgm;
  }

  public string GetRandomGameplayBGM() {

    if (IsBundleForLabour3Available()) {
      return GetRandomBGMOfType("BGMGameplay_Labour3");
    }

    return GetRandomBGMOfType("BGMGameplay_Labour1");
  }

  public string GetRandomGameplayBossBGM() {
    return GetRandomBGMOfType("BGMGameplayBoss");
  }

  public string GetRandomGameplayBossFinalBGM() {
    return GetRandomBGMOfType("BGMGameplayBossFinal");
  }

  public string GetMenuBGM() {
    return GetRandomBGMOfType("BGMMenu");
  }

  public string GetStoreBGM() {
    return GetRandomBGMOfType("BGMStore");
  }

  public string GetPreCombatBGM()
  {
    return GetRandomBGMOfType("BGMPreCombat");
  }

  /// <summary>
  /// Collects every entry whose id equals the category and picks one uniformly: with 3 matches,
  /// Random.Range(0, 3) gives index 0, 1 or 2, since the integer overload excludes its upper bound.
  /// Returns null when the category has no entries.
  /// </summary>
  private string GetRandomBGMOfType(string type) {

    List<BGMData> matchedFiles = new List<BGMData>();

    foreach (BGMData data in mBGMDataList) {
      if (data.Id == type) {
        matchedFiles.Add(data);
      }
    }
    if (matchedFiles.Count > 0) {
      int randomIndex = Random.Range(0, matchedFiles.Count);
      return matchedFiles[randomIndex].FilePath;
    }
    return null;
  }

  private string GetRandomBGMfromTypes(string type1, string type2) {
    List<BGMData> matchedFiles = new List<BGMData>();

    foreach (BGMData data in mBGMDataList) {
      if (data.Id == type1 || data.Id == type2) {
        matchedFiles.Add(data);
      }
    }
    if (matchedFiles.Count > 0) {
      int randomIndex = Random.Range(0, matchedFiles.Count);
      return matchedFiles[randomIndex].FilePath;
    }
    return null;
  }

  private bool IsBundleForLabour3Available() {

    // Any one path of the category is enough, since the check only needs the bundle that owns it.
    string filePath = GetRandomBGMOfType("BGMGameplay_Labour3");
    string bundleName = BundleManager.Instance.GetOwningBundle(filePath);

    if (string.IsNullOrEmpty(bundleName) == false) {
      string bundlePath = BundleManager.Instance.GetBundlePath(bundleName);
      // The manifest path is the bundle path with the bundle extension appended, and the server
      // path prefixes the server folder and a slash; that full string is the key looked up in the
      // local cache manifest.
      string localManifestPath = string.Format("{0}{1}", bundlePath, HdBundleConfigData.BundleFileExtension);
      string serverPath = string.Format("{0}/{1}", HdBundleConfigData.ServerBundleFolder, localManifestPath);

      if (Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest(serverPath)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Walks the direct children of the music node and keeps only bgm_data elements, so other nodes
  /// in the list are skipped.
  /// </summary>
  private void ParseObjects(XmlNode node) {

    XmlNode musicList = node;
    XmlNode currNode = musicList.FirstChild;

    while (currNode != null) {
      if (currNode.Name == "bgm_data") {
        BGMData data = new BGMData(currNode);
        mBGMDataList.Add(data);
      }
      currNode = currNode.NextSibling;
    }
  }
}
