/*
 * Item that bundles an amount of another item. The constructor stores only the referenced item's
 * id, and OnAllItemsParsed resolves it, because the referenced item may be parsed later than the
 * pack. Until then ConsumableObject is null.
 */
using System.Xml;

[System.Serializable]
public class ItemConsumablePack : ItemData {

  public enum ConsumableType {
    Invalid = -1,
    Potion,
  }

  private ConsumableType mType;
  public ConsumableType Type {
    get { return mType; }
  }

  private string mConsumableObjectId;
  private ItemData mConsumableObject;
  public ItemData ConsumableObject {
    get { return mConsumableObject; }
  }

  /// <summary>
  /// The initializer is always replaced by the value the constructor reads from XML.
  /// </summary>
  private int mAmount = 1;
  public int Amount { get { return mAmount; } }

  public ItemConsumablePack(XmlNode node)
    : base(node) {

    mAmount = HdXmlUtils.GetInt(node, "amount");
    mConsumableObjectId = HdXmlUtils.GetString(node, "consumable_item");

    mConsumableObject = null;
    // A missing or unrecognised consumable_type sets the type to Invalid instead of failing.
    if(!HdUtils.stringToEnum<ConsumableType>(HdXmlUtils.GetString(node, "consumable_type"), out mType)) {
      mType = ConsumableType.Invalid;
    }
  }

  public override void OnAllItemsParsed() {
    base.OnAllItemsParsed();
    mConsumableObject = HdItemDataManager.Instance.GetDataById(mConsumableObjectId);
  }
}
