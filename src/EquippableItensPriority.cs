/*
 * Maps an equipment type to an integer priority: weapon 3, shield 1 and armor 0 by default, while
 * defender and any other type always give 0.
 */
using System.Xml.Serialization;

public class EquippableItensPriority {

  public int Armor;
  public int Weapon = 3;
  public int Shield = 1;

  public int GetEquippamentPriority(ItemEquippable.EquipType type) {
    int priority = 0;
    switch (type) {
      case ItemEquippable.EquipType.Weapon: priority = Weapon; break;
      case ItemEquippable.EquipType.Armor: priority = Armor; break;
      case ItemEquippable.EquipType.Shield: priority = Shield; break;
    }
    return priority;
  }
}
