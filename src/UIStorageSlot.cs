/*
 * Storage slot widget that reads and replaces the item at index slot in the assigned
 * UIItemStorage. Without storage it shows nothing and hands any offered item back unchanged.
 */
using UnityEngine;

/// <summary>
/// Item slot specific to the storage system.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;
	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }
	protected override InvGameItem Replace (InvGameItem item) { return (storage != null) ? storage.Replace(slot, item) : item; }
}
