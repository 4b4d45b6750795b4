/// <summary>
/// Holds the player's equipped items in one array slot per equipment type and sums item stats
/// across the slots. Empty slots are null and are skipped when totalling, so a character with no
/// equipment has every stat at 0. The copy constructor builds a new InventoryItem for each filled
/// slot, so the two sets never share item objects. The slot order here differs from
/// ItemEquippable.EquipType (Weapon is 1 here but 2 there), so values must not be cast between the
/// two enums.
/// </summary>
public class PlayerEquipment {
  public enum eType {
    Armor,
    Weapon,
    Block,
    Defender,
    MaxCount
  }

  InventoryItem[] mItems;

  public PlayerEquipment() {
    // MaxCount is 4, giving one slot each for Armor, Weapon, Block and Defender.
    mItems = new InventoryItem[(int)eType.MaxCount];
  }

  public PlayerEquipment(PlayerEquipment rootItem) {
    mItems = new InventoryItem[(int)eType.MaxCount];
    for (int idx = 0; idx < (int)eType.MaxCount; ++idx) {
      mItems[idx] = rootItem.mItems[idx] == null ? null : new InventoryItem(rootItem.mItems[idx]);
    }
  }

  public InventoryItem GetItem(eType type) {
    return mItems[(int)type];
  }

  public void SetItem(eType type, ItemData data, int upgradeLevel = 0, int amount = 1) {
    // Passing null data empties the slot rather than storing an item without data.
    if (data == null) {
      mItems[(int)type] = null;
      return;
    }
    SetItem(type, new InventoryItem(data, upgradeLevel, amount));
  }

  public void SetItem(eType type, InventoryItem item) {
    mItems[(int)type] = item;
  }

  /// <summary>
  /// Adds the stat from every filled slot: armor giving 10 health and a weapon giving 5 with the
  /// other slots empty yields 15.
  /// </summary>
  public float GetStat(ItemStatUpgrade.eStat stat) {
    float amount = 0;
    for (int idx = 0; idx < (int)eType.MaxCount; ++idx) {
      InventoryItem item = mItems[idx];
      if (item == null) {
        continue;
      }
      amount += item.GetStat(stat);
    }
    return amount;
  }

  public float GetMaxStat(ItemStatUpgrade.eStat stat) {
    float amount = 0;
    for (int idx = 0; idx < (int)eType.MaxCount; ++idx) {
      InventoryItem item = mItems[idx];
      if (item == null) {
        continue;
      }
      amount += item.GetMaxStat(stat);
    }
    return amount;
  }

  public InventoryItem Armor { get { return GetItem(eType.Armor); } }
  public InventoryItem Block { get { return GetItem(eType.Block); } }
  public InventoryItem Defender { get { return GetItem(eType.Defender); } }
  public InventoryItem Weapon { get { return GetItem(eType.Weapon); } }
  public float Health { get { return GetStat(ItemStatUpgrade.eStat.Health); } }
  public float Stamina { get { return GetStat(ItemStatUpgrade.eStat.Stamina); } }
  public float Accuracy { get { return GetStat(ItemStatUpgrade.eStat.Accuracy); } }
  public float Attack { get { return GetStat(ItemStatUpgrade.eStat.Attack); } }
  public float MitigationPercentage { get { return GetStat(ItemStatUpgrade.eStat.Mitigation); } }
}
