/*
 * Parses equippable items from XML: an item score, an equip type and a list of asset entries. Each
 * asset entry pairs its own equip type with file paths in which the $itempath token is replaced by
 * the item manager's items folder. AssetInfo has a copy constructor that gives the copy its own
 * path list. GetEquipType decides the category from the runtime class, not from the parsed type
 * field.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class AssetInfo {

  public List<string> Paths;
  public ItemEquippable.EquipType Type;

  public AssetInfo() {
    Type = ItemEquippable.EquipType.NONE;
    Paths = new List<string>();
  }

  public AssetInfo(AssetInfo root) {
    Type = root.Type;
    Paths = new List<string>();
    // Copies each string into a new list so adding paths to the copy leaves the root unchanged.
    for (int i = 0; i < root.Paths.Count; ++i) {
      Paths.Add(root.Paths[i]);
    }
  }
}

public class ItemEquippable : ItemData {
  //RESOURCES /////////////////////////////////////////////////////////////////

  public enum EquipType {
    Armor,
    Shield,
    Weapon,
    Defender,
    COUNT,
    NONE
  }

  //MEMBERS////////////////////////////////////////////////////////////////////
  protected EquipType mType;
  protected float mItemScore;
  protected List<AssetInfo> mAssetsInfo;

  //ACCESSORS /////////////////////////////////////////////////////////////////
  public List<AssetInfo> AssetInfo { get { return mAssetsInfo; } }

  //CONSTRUCOR ////////////////////////////////////////////////////////////////
  public ItemEquippable(XmlNode node)
    : base(node) {
    // Without an assets node mAssetsInfo stays null, so the AssetInfo accessor can return null.
    if (node["assets"] != null) {
      mAssetsInfo = new List<AssetInfo>();
      XmlNode assets = node["assets"];
      XmlNode asset = assets.FirstChild;
      while (asset != null) {
        AssetInfo newAsset = new AssetInfo();
        string type = HdXmlUtils.GetString(asset, "equip_type", "NONE");

        HdUtils.stringToEnum<EquipType>(type, out newAsset.Type);
        if (asset["paths"] != null) {
          XmlNode paths = asset["paths"];
          XmlNode path = paths.FirstChild;

          while (path != null) {
            string itemPath = path.InnerXml;
            // For example, "$itempath/Sword01" with an items folder of "Items" becomes
            // "Items/Sword01".
            itemPath = itemPath.Replace("$itempath", HdItemDataManager.Instance.ItemsFolderPath);
            newAsset.Paths.Add(itemPath);
            path = path.NextSibling;
          }
        }
        else {
          // An asset without a paths node is still added below, with an empty path list.
          HdDebug.Error(string.Format("{0} is missing.", ObjectID));
        }

        mAssetsInfo.Add(newAsset);
        asset = asset.NextSibling;
      }
    }
    // Items without an item_score get 0.
    mItemScore = HdXmlUtils.GetFloat(node, "item_score", 0);

    // A missing or unrecognised equip_type falls back to NONE.
    if (!HdUtils.stringToEnum<EquipType>(HdXmlUtils.GetString(node, "equip_type"), out mType)) {
      mType = EquipType.NONE;
    }
  }

  //FUNCTIONS /////////////////////////////////////////////////////////////////

  public static EquipType GetEquipType(ItemEquippable item) {
    // Each subclass derives directly from ItemEquippable, so at most one of these checks matches;
    // other classes get NONE.
    if (item is ItemArmor) {
      return EquipType.Armor;
    }
    else if (item is ItemShield) {
      return EquipType.Shield;
    }
    else if (item is ItemWeapon) {
      return EquipType.Weapon;
    }
    else if (item is ItemDefender) {
      return EquipType.Defender;
    }
    else {
      return EquipType.NONE;
    }
  }
}
