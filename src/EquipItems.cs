/*
 * Equips a configured list of item ids on this object's InvEquipment once at startup, creating
 * that component if it is absent, and then removes itself. Each id is looked up in InvDatabase.
 * Found items get a random quality and level; unknown ids are logged and skipped.
 */
using UnityEngine;

/// <summary>
/// Simple example script on how one would equip items. This script will equip the items on start.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equipment = GetComponent<InvEquipment>();

			if (equipment == null)
			{
				equipment = gameObject.AddComponent<InvEquipment>();
			}

			// All items in the game have an associated icon prefab, but depending on
			// the quality that icon can differ. We're going to use a random quality
			// here for randomness' sake.
			int maxQuality = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(id);

				if (baseItem != null)
				{
					InvGameItem gameItem = new InvGameItem(id, baseItem);
					// Random.Range with int arguments excludes the upper bound, so quality is cast
					// from a value between 0 and 11.
					gameItem.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
					gameItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					equipment.Equip(gameItem);
				}
				else
				{
					Debug.LogWarning("Can't resolve the item ID of " + id);
				}
			}
		}

		// We're only using this script on start to equip, so we can remove it afterwards
		Destroy(this);
	}
}
