/*
 * Weapon item that adds a weapon type and a vorpal flag read from XML; an unrecognised weapon_type
 * becomes NONE.
 */
using System.Xml;

[System.Serializable]
public class ItemWeapon : ItemEquippable {

  public enum WeaponTypes {
    Sword,
    Mace,
    Axe,
    NONE
  }

  private WeaponTypes mWeaponType; public WeaponTypes WeaponType { get { return mWeaponType; } }
  private bool mVorpal; public bool Vorpal { get { return mVorpal; } }

  public ItemWeapon(XmlNode node)
    : base(node) {
    mVorpal = HdXmlUtils.GetBool(node, "vorpal");
    if (!HdUtils.stringToEnum<WeaponTypes>(HdXmlUtils.GetString(node, "weapon_type"), out mWeaponType)) {
      mWeaponType = WeaponTypes.NONE;
    }
  }

  public override void OnAllItemsParsed() {
    base.OnAllItemsParsed();
  }

}
