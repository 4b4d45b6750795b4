using System.Xml;

public class ItemShield : ItemEquippable {

  public ItemShield(XmlNode node)
    : base(node) {
  }

  public override void OnAllItemsParsed() {
    // Currently shields don't have any other item dependency.
    base.OnAllItemsParsed();
  }

}
