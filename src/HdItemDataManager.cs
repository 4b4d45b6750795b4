using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

/// <summary>
/// HD item data manager.
/// </summary>
public class HdItemDataManager : Singleton<HdItemDataManager>
{
    /// <summary>
    /// The m item asset node.
    /// </summary>
    private Dictionary<string, ItemData> mItemDataDict;

    /// <summary>
    /// The m item stat dictionary.
    /// </summary>
    private Dictionary<string, ItemStat> mItemStatDict;

    /// <summary>
    /// Visual upgrade data dictionary.
    /// </summary>
    private Dictionary<ItemEquippable.EquipType, ItemVisual> mItemVisualDict;

    /// <summary>
    /// The default item path.
    /// </summary>
    private string mItemsFolderPath;

    /// <summary>
    /// The m initialised.
    /// </summary>
    private bool mInitialised;

    /// <summary>
    /// Initializes a new instance of the <see cref="HdItemDataManager"/> class.
    /// </summary>
    public HdItemDataManager()
    {
        mItemDataDict = new Dictionary<string, ItemData>();
        mItemStatDict = new Dictionary<string, ItemStat>();
        mItemVisualDict = new Dictionary<ItemEquippable.EquipType, ItemVisual>();
        mInitialised = false;
    }

    /// <summary>
    /// Raises the item data loaded event.
    /// </summary>
    /// <param name="assetData">Asset data.</param>
    /// <param name="assetPath">Asset path.</param>
    /// <param name="assetID">Asset identifier.</param>
    public void OnItemDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);
        XmlDocument doc = reader.GetDoc();
        this.ParseItemData(doc["items"]);

        // Links each item data to its child objects.
        this.OnAllItemsParsed();

        // Links each item data to its stat object.
        this.LinkDataAndStats();

        AssetValidator.Instance.AddForCaching(GameUtils.getConfigPath("ConfigFrontEnd/Items.xml"), OnItemDataLoaded, BundleJob.AssetType.Config);
        this.mInitialised = true;

    }

    /// <summary>
    /// Raises the item stats loaded event.
    /// </summary>
    /// <param name="assetData">Asset data.</param>
    /// <param name="assetPath">Asset path.</param>
    /// <param name="assetID">Asset identifier.</param>
    public void OnItemStatsLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);
        XmlDocument doc = reader.GetDoc();
        this.ParseItemStats(doc["item_stats"]);

        // Links each item data to its stat object.
        this.LinkDataAndStats();
        AssetValidator.Instance.AddForCaching(GameUtils.getConfigPath("ConfigFrontEnd/ItemStats.xml"), OnItemStatsLoaded, BundleJob.AssetType.Config);
        this.mInitialised = true;
    }

    /// <summary>
    /// Raises the item visuals loaded event.
    /// </summary>
    /// <param name="assetData">Asset data.</param>
    /// <param name="assetPath">Asset path.</param>
    /// <param name="assetID">Asset identifier.</param>
    public void OnItemVisualsLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);
        XmlDocument doc = reader.GetDoc();
        this.ParseItemVisuals(doc["visual_upgrades"]);
        AssetValidator.Instance.AddForCaching(GameUtils.getConfigPath("ConfigFrontEnd/VisualUpgrades.xml"), OnItemVisualsLoaded, BundleJob.AssetType.Config);
        this.mInitialised = true;
    }

    /// <summary>
    /// Gets the data by in-app product identifier.
    /// </summary>
    /// <returns>The data by in-app product identifier.</returns>
    /// <param name="id">Identifier.</param>
    public ItemData GetDataByIapId(string id)
    {
        foreach (var pair in mItemDataDict)
        {
            ItemData item = pair.Value;
            if (ItemData.GetItemType(item) == ItemData.ItemType.Currency)
            {
                ItemCurrency i = item as ItemCurrency;
                if (i.IAPID == id)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the data by identifier.
    /// </summary>
    /// <returns>The data by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public ItemData GetDataById(string id)
    {
        ItemData data;
        if (mItemDataDict.TryGetValue(id.ToLower(), out data) == false)
        {
            return null;
        }

        return data;
    }

    /// <summary>
    /// Determines whether this instance is initialised.
    /// </summary>
    /// <returns><c>true</c> if this instance is initialised; otherwise, <c>false</c>.</returns>
    public bool IsInitialised()
    {
        return this.mInitialised;
    }

    public ItemVisual GetVisualUpgarde(ItemEquippable.EquipType equiptype)
    {
        ItemVisual visualUpgrade = null;
        if (mItemVisualDict.TryGetValue(equiptype, out visualUpgrade) == false)
        {
            return null;
        }

        return visualUpgrade;
    }

    #region Properties
    public string ItemsFolderPath
    {
        get
        {
            return mItemsFolderPath;
        }
    }

    public List<ItemData> DataList
    {
        get
        {
            return new List<ItemData>(mItemDataDict.Values);
        }
    }
    #endregion

    private void OnAllItemsParsed()
    {
        // Links each item data to its child objects.
        List<ItemData> copy = new List<ItemData>(mItemDataDict.Values);
        foreach (var item in copy)
        {
            item.OnAllItemsParsed();
        }
    }

    /// <summary>
    /// Parses the element data.
    /// </summary>
    /// <param name="node">Node.</param>
    private void ParseItemData(XmlNode node)
    {
        this.ClearItemData();
        mItemsFolderPath = HdXmlUtils.GetString(node, "default_items_path", "Core/Models/Items");

        // If there are strings, add it.
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "item")
            {
                string objectId = child["id"].InnerXml.ToLower();

                // get 'type' attribute
                ItemData.ItemType itemType;
                if (!HdUtils.stringToEnum<ItemData.ItemType>(HdXmlUtils.GetString(child, "type", string.Empty), out itemType))
                {
                    itemType = ItemData.ItemType.NONE;
                    continue;
                }

                ItemData itemData = null;

                switch (itemType)
                {
                    case ItemData.ItemType.Equippable:
                        itemData = ParseEquippableItemData(child, objectId);
                        break;

                    case ItemData.ItemType.ConsumablePack:
                        itemData = new ItemConsumablePack(child);
                        break;

                    case ItemData.ItemType.Currency:
                        itemData = new ItemCurrency(child);
                        break;

                    case ItemData.ItemType.Potion:
                        itemData = new ItemPotion(child);
                        break;

                    case ItemData.ItemType.Set:
                        itemData = new ItemSet(child);
                        break;

                    default:
                        break;
                }

                if (itemData != null && !mItemDataDict.ContainsKey(objectId))
                {
                    mItemDataDict.Add(objectId, itemData);
                }
            }
        }
    }

    /// <summary>
    /// Parses the item visual upgrades.
    /// </summary>
    /// <param name="rootNode">Root node.</param>
    private void ParseItemVisuals(XmlNode rootNode)
    {
        ClearItemVisuals();

        // If there are strings, add it.
        for (XmlNode child = rootNode.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name != "visual_upgrade")
            {
                continue;
            }

            string equipType = HdXmlUtils.GetString(child, "type", string.Empty);

            ItemEquippable.EquipType parsedType;
            if (!HdUtils.stringToEnum<ItemEquippable.EquipType>(equipType, out parsedType))
            {
                continue;
            }
            ItemVisual visual = new ItemVisual();
            XmlNode upgradeNode = child["upgrades"];
            if (!visual.Parse(upgradeNode))
            {
                continue;
            }
            mItemVisualDict.Add(parsedType, visual);
        }
    }

    /// <summary>
    /// Parses the item stats.
    /// </summary>
    /// <param name="rootNode">Root node.</param>
    private void ParseItemStats(XmlNode rootNode)
    {
        this.ClearItemStats();

        // If there are strings, add it.
        for (XmlNode child = rootNode.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name != "item_stat")
            {
                continue;
            }

            ItemStat stat = new ItemStat();
            if (!stat.Parse(child))
            {
                continue;
            }

            mItemStatDict.Add(stat.Id, stat);
        }
    }

    /// <summary>
    /// Links the data and stats.
    /// </summary>
    private void LinkDataAndStats()
    {
        if (this.mItemStatDict.Count == 0 || this.mItemDataDict.Count == 0)
        {
            return;
        }

        // For each data, find its stat.
        foreach (var childData in this.mItemDataDict)
        {
            string id = childData.Key;
            ItemData itemData = childData.Value;

            ItemStat stat = null;
            if (this.mItemStatDict.TryGetValue(id, out stat) == false)
            {
                this.AddMessage(string.Format("Error: Cannot find stats for data item {0}.", id));
                continue;
            }

            // Link them.
            itemData.SetStat(stat);
            stat.SetData(itemData);
        }

        // For each stat, find its data.
        foreach (var childStat in this.mItemStatDict)
        {
            var key = childStat.Key;
            var value = childStat.Value;

            ItemData itemData = value.Data;
            if (itemData == null)
            {
                this.AddMessage(string.Format("Error: Cannot find data for stat item {0}.", key));
                continue;
            }
        }
    }

    /// <summary>
    /// Clears the element data.
    /// </summary>
    private void ClearItemData()
    {
        // Remove all objects.        
        foreach (var data in this.mItemDataDict)
        {
            data.Value.SetStat(null);
        }

        this.mItemDataDict.Clear();
    }

    /// <summary>
    /// Clears the item stat.
    /// </summary>
    private void ClearItemStats()
    {
        // Remove all stats.
        foreach (var stat in this.mItemStatDict)
        {
            stat.Value.SetData(null);
        }

        this.mItemStatDict.Clear();
    }

    /// <summary>
    /// Removes the visuals.
    /// </summary>
    private void ClearItemVisuals()
    {
        mItemVisualDict.Clear();
    }

    /// <summary>
    /// Parses the equippable item data.
    /// </summary>
    /// <returns>The equippable item data.</returns>
    /// <param name="child">Child.</param>
    /// <param name="objectId">Object identifier.</param>
    private ItemData ParseEquippableItemData(XmlNode child, string objectId)
    {
        ItemEquippable.EquipType equipType;
        if (!HdUtils.stringToEnum<ItemEquippable.EquipType>(HdXmlUtils.GetString(child, "equip_type", string.Empty), out equipType))
        {
            equipType = ItemEquippable.EquipType.NONE;
            return null;
        }

        ItemData itemData = null;
        switch (equipType)
        {
            case ItemEquippable.EquipType.Armor:
                itemData = new ItemArmor(child);
                break;

            case ItemEquippable.EquipType.Shield:
                itemData = new ItemShield(child);
                break;

            case ItemEquippable.EquipType.Weapon:
                itemData = new ItemWeapon(child);
                break;

            case ItemEquippable.EquipType.Defender:
                itemData = new ItemDefender(child);
                break;

            default:
                break;
        }

        return itemData;
    }

    /// <summary>
    /// Adds the message.
    /// </summary>
    /// <param name="text">Text.</param>
    private void AddMessage(string text)
    {
    }
}
