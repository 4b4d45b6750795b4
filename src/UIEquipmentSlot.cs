/*
 * Equipment slot widget that shows the item equipped in the chosen slot and stores replacements
 * into that slot. It hands the offered item back unchanged when no equipment is assigned.
 */
using UnityEngine;

/// <summary>
/// Item slot specific to the Equipment system.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;
	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }
	protected override InvGameItem Replace (InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
