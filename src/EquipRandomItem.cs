/*
 * On click, equips a random item from the first InvDatabase's item list, with random quality and
 * level. It does nothing when no equipment is assigned or that list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Add this script to a button and you'll be able to randomize the equipment.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		// All items in the game have an associated icon prefab, but depending on
		// the quality that icon can differ. We're going to use a random quality
		// here for randomness' sake.
		int maxQuality = 12;

		// index falls between 0 and items.Count - 1, so items[index] is always in range.
		int index = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[index];
		InvGameItem gameItem = new InvGameItem(index, baseItem);
		gameItem.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		gameItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(gameItem);
	}
}
