/*
 * Armor item that adds combo effect data, parsed from a combo_effects child when present and
 * otherwise left as an empty default instance, so ComboEffects is never null.
 */
using System.Xml;

public class ItemArmor : ItemEquippable {

  private ComboEffectsData mComboEffectData;

  public ItemArmor(XmlNode node)
    : base(node) {
    if(node["combo_effects"] != null) {
      mComboEffectData = new ComboEffectsData(node["combo_effects"]);
    }
    else {
      mComboEffectData = new ComboEffectsData();
    }
  }

  public ComboEffectsData ComboEffects {
    get { return mComboEffectData; }
  }
}
