/*
 * Potion item with a type, a cost type and an amount, all read from XML. An unparsable potion type
 * becomes None, and an unparsable giveaway type becomes Currency, so potions count as paid unless
 * marked free.
 */
using System.Xml;

[System.Serializable]
public class ItemPotion : ItemData {
  public enum PotionType {
    Health,
    AttackPowerBuff,
    StaminaBuff,
    None
  }

  public enum GiveAwayType {
    Free,
    Currency,
    Count
  }

  private PotionType mType;
  private GiveAwayType mCostType; //Indicates if is a daily gift, or you should pay for it

  public PotionType Type { get { return mType; } }
  public GiveAwayType CostType { get { return mCostType; } }

  /// <summary>
  /// The initializer is always overwritten by the potion_amount value in the constructor.
  /// </summary>
  private int mAmount = 1;
  public int Amount { get { return mAmount; } }

  public ItemPotion(XmlNode node)
    : base(node) {

    mAmount = HdXmlUtils.GetInt(node, "potion_amount");

    if(!HdUtils.stringToEnum<PotionType>(HdXmlUtils.GetString(node, "potion_type"), out mType)) {
      mType = PotionType.None;		
    }
    if(!HdUtils.stringToEnum<GiveAwayType>(HdXmlUtils.GetString(node, "giveaway_type"), out mCostType)) {
      mCostType = GiveAwayType.Currency;		
    }
  }
}
