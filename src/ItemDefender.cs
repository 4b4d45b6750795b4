/*
 * Defender equipment that adds nothing to the base parsing.
 */
using System.Xml;

public class ItemDefender : ItemEquippable {

  public ItemDefender(XmlNode node)
    : base(node) {
  }

  public override void OnAllItemsParsed() {
    base.OnAllItemsParsed();
  }
}
