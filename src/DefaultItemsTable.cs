/// <summary>
/// Looks up fixed item ids in the item data manager on every access and casts each result to the
/// expected item class, so a property yields null when that id resolves to an item of another
/// class.
/// </summary>
public class DefaultItemsTable {
  private const string kArmor = "ArmorDuellator";
  private const string kShield = "ShieldDuellator";
  private const string kWeapon = "WeaponArmatura";
  private const string kDefender = "DefaultDefender";

  public ItemArmor Armor {
    get { return HdItemDataManager.Instance.GetDataById(kArmor) as ItemArmor; }
  }
  public ItemShield Shield {
    get { return HdItemDataManager.Instance.GetDataById(kShield) as ItemShield; }
  }
  public ItemWeapon Weapon {
    get { return HdItemDataManager.Instance.GetDataById(kWeapon) as ItemWeapon; }
  }
  public ItemDefender Defender {
    get { return HdItemDataManager.Instance.GetDataById(kDefender) as ItemDefender; }
  }
}
