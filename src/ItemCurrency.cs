/*
 * Currency item tied to an in-app purchase id, with the hard and soft currency it grants read from
 * its reward child node into a Cost.
 */
using System.Xml;
public class ItemCurrency : ItemData {
  public Cost mReward;
  public string mIAPid;

  public ItemCurrency(XmlNode node) : base(node) {
    mIAPid = HdXmlUtils.GetString(node, "iap_id");
    mReward = new Cost();
    mReward.HardCurrency = HdXmlUtils.GetInt(node["reward"], "hard_currency");
    mReward.SoftCurrency = HdXmlUtils.GetInt(node["reward"], "soft_currency");
  }

  public Cost RewardDueToIAP { get { return mReward; } }
  public string IAPID { get { return mIAPid; } }
}
