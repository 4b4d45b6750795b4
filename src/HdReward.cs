/*
 * Holds one reward bundle of hard currency, soft currency, an item name, a hero name and XP, built
 * either from an XML node or directly from values.
 */
using System.Xml;

public class HdReward {

  private int mSoftCurrency;
  private int mHardCurrency;
  private string mItemName;
  private string mHeroName;
  private int mXP;

  public HdReward(XmlNode node) {
    mHardCurrency = HdXmlUtils.GetInt(node, "hard_currency");
    mSoftCurrency = HdXmlUtils.GetInt(node, "soft_currency");
    mItemName = HdXmlUtils.GetString(node, "item_name");
    mHeroName = HdXmlUtils.GetString(node, "hero_name");
    mXP = HdXmlUtils.GetInt(node, "xp");
  }

  /// <summary>
  /// The argument order is hard currency first and soft currency second, the reverse of how the XML
  /// constructor reads them.
  /// </summary>
  public HdReward(int hc, int sc, string itemName, string heroName, int xp) {
    mHardCurrency = hc;
    mSoftCurrency = sc;
    mItemName = itemName;
    mHeroName = heroName;
    mXP = xp;

  }

  public int HardCurrency { get { return mHardCurrency; } }
  public int SoftCurrency { get { return mSoftCurrency; } }
  public string ItemName { get { return mItemName; } }
  public string HeroName { get { return mHeroName; } }
  public int RewardXp { get { return mXP; } }
}
