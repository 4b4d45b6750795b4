/*
 * Keeps the player's owned items keyed by item id, each entry holding its amount and upgrade
 * level. CreateXmlNode writes every entry as an item element, and Load reads those elements back,
 * skips ids the item manager does not know, and re-adds the rest through AddItem. AddItem
 * accumulates amounts only for consumables and otherwise overwrites them, while RemoveItem takes
 * away one unit and drops the entry when it reaches zero. Ownership checks read the stored amount,
 * with 0 returned for ids that are not present.
 */
using System.Collections.Generic;
using System.Xml;

public class PlayerInventory {
  private const string SAVE_INVENTORY = "Items"; // legacy name is "Items"
  /// <summary>
  /// Maps item id to its inventory entry; every lookup goes through this dictionary.
  /// </summary>
  private Dictionary<string, InventoryItem> _inventory = new Dictionary<string, InventoryItem>();
  private List<string> _oneTimeConsumables = new List<string>();

  public InventoryItem this[string name] {
    get {
      InventoryItem item;
      bool ret = _inventory.TryGetValue(name, out item);

      if (ret) {
        return item;
      }

      return null;
    }
  }

  public XmlNode CreateXmlNode(XmlDocument xmlDoc) {
    XmlNode inventoryNode = xmlDoc.CreateElement("Inventory");
    XmlNode items = xmlDoc.CreateElement("items");

    List<InventoryItem> equippedItems = new List<InventoryItem>(_inventory.Values);
    foreach (InventoryItem item in equippedItems) {
      XmlNode itemNode = xmlDoc.CreateElement("item");
      HdXmlUtils.AddItem(itemNode, xmlDoc, "id", item.Id);
      // Upgrade and amount are written through the float overload of AddItem.
      HdXmlUtils.AddItem(itemNode, xmlDoc, "upgrade", (float)item.UpgradeLevel);
      HdXmlUtils.AddItem(itemNode, xmlDoc, "amount", (float)item.Amount);
      items.AppendChild(itemNode);
    }

    inventoryNode.AppendChild(items);
    return inventoryNode;
  }

  public void Load(XmlNode node) {
    XmlNode items = node["items"];
    XmlNode currNode = items.FirstChild;
    while (currNode != null) {
      if (currNode.Name == "item") {
        InventoryItem newItem = new InventoryItem();
        string id = HdXmlUtils.GetString(currNode, "id");
        newItem.SetAmount(HdXmlUtils.GetInt(currNode, "amount"));
        newItem.SetUpgrade(HdXmlUtils.GetInt(currNode, "upgrade"));

        HdItemDataManager itemData = Singleton<HdItemDataManager>.Instance;
        ItemData data = itemData.GetDataById(id);
        if (data != null) {
          newItem.SetData(data);

          // Only consumable packs sum their amounts if the save holds the same id twice; for any
          // other item the later element's amount replaces the earlier one.
          if (ItemData.GetItemType(data) == ItemData.ItemType.ConsumablePack) {
            AddItem(newItem, newItem.Amount, true);
          }
          else {
            AddItem(newItem, newItem.Amount, false);
          }
        }
      }

      currNode = currNode.NextSibling;
    }
  }

  // Add the item into the player inventory.
  public void AddItem(InventoryItem item) {
    if (item == null) {
      return;
    }

    // A single-item add of a non-consumable sets the stored amount to 1.
    AddItem(item, 1, false);
  }

  public void AddItem(InventoryItem item, int amount, bool isCosumable) {
    string id = item.Id;
    if (string.IsNullOrEmpty(id)) {
      HdDebug.Error("Inventory item id is set to null");
    }
    InventoryItem currAmount;
    // When the id is already present, the existing entry is kept and the passed item object is
    // discarded. With 2 stored and an add of 3, a consumable ends with 5, anything else with 3.
    if (_inventory.TryGetValue(id, out currAmount)) {

      if (isCosumable) {
        currAmount.SetAmount(currAmount.Amount + amount);
      }
      else {
        currAmount.SetAmount(amount);
      }
      _inventory[id] = currAmount;
    }
    else {
      // A new entry takes the passed amount, whatever amount the item held before.
      item.SetAmount(amount);
      _inventory.Add(id, item);
    }
  }

  public bool RemoveItem(ItemData itemData) {
    string id = itemData.ObjectID;
    InventoryItem currAmount;
    if (_inventory.TryGetValue(id, out currAmount)) {
      // Removes exactly one unit: an amount of 1 drops to 0 and deletes the entry, so later
      // lookups return null or 0.
      currAmount.SetAmount(currAmount.Amount - 1);
      if (currAmount.Amount <= 0) {
        _inventory.Remove(id);
      }
      return true;
    }
    return false;
  }

  // Check if a particular item is owned by the player or not.
  public bool IsItemOwned(string name) {
    InventoryItem currItem = GetItem(name);
    if (currItem == null) {
      return false;
    }

    // Only a missing entry or an amount of exactly zero counts as not owned.
    if (currItem.Amount == 0) {
      return false;
    }
    return true;
  }

  public bool HasEquippableItem(string itemId) {
    return GetItemAmount(itemId) >= 1;
  }

  public bool HasEquippableItem(ItemData itemData) {
    string itemId = itemData.ObjectID;
    // Potions never count as equippable, whatever amount is held.
    if (ItemData.GetItemType(itemData) != ItemData.ItemType.Potion)
      return (GetItemAmount(itemId) >= 1);
    else {
      return false;
    }
  }

  public int GetItemAmount(ItemData itemData) {
    string id = itemData.ObjectID;
    return GetItemAmount(id);
  }

  public int GetItemAmount(string itemId) {
    InventoryItem currItem = null;
    if (_inventory.TryGetValue(itemId, out currItem)) {
      return currItem.Amount;
    }
    return 0;
  }

  public InventoryItem GetItem(string id) {
    // Returns null for a null or empty id instead of looking it up.
    if (string.IsNullOrEmpty(id)) {
      return null;
    }
    InventoryItem currItem = null;
    if (_inventory.TryGetValue(id, out currItem)) {
      return currItem;
    }

    return null;
  }

  public List<string> GetListOfOneTimeConsumables() {
    return _oneTimeConsumables;
  }

  public void ConsumeItemPotion(ItemData potionToConsume) {
    ItemPotion potion = (ItemPotion)potionToConsume;
    InventoryItem item;
    if (_inventory.TryGetValue(potionToConsume.ObjectID, out item)) {
      RemoveItem(item.Data);
    }
  }

  public int GetPotionAmount(ItemPotion potion) {
    InventoryItem item;
    string id = potion.ObjectID;
    if (_inventory.TryGetValue(id, out item)) {
      return item.Amount;
    }
    return 0;
  }

  public InventoryItem GetItemPotion(string potionItemId) {
    return null;
  }

  public void Reset() {
    _inventory = new Dictionary<string, InventoryItem>();
  }
}
