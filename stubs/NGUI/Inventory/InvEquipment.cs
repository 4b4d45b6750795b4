// Stand-in for NGUI's inventory example: the items a character wears, one per slot. Replace puts an
// item in a slot and hands back the one it displaced; Equip does so in the item's own slot.
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems;

	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		InvBaseItem baseItem = (item != null) ? item.baseItem : null;
		if (slot == InvBaseItem.Slot.None || (baseItem != null && baseItem.slot != slot))
		{
			return item;
		}
		if (mItems == null)
		{
			mItems = new InvGameItem[System.Enum.GetValues(typeof(InvBaseItem.Slot)).Length];
		}
		InvGameItem prev = mItems[(int)slot];
		mItems[(int)slot] = item;
		return prev;
	}

	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null)
		{
			return item;
		}
		return Replace(item.baseItem.slot, item);
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		if (mItems == null || slot == InvBaseItem.Slot.None)
		{
			return null;
		}
		return mItems[(int)slot];
	}
}
