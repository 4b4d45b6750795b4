// Stand-in for NGUI's inventory example: one item instance of a base item, with its quality and
// level.
using UnityEngine;

[System.Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Cursed,
		Damaged,
		Worn,
		Sturdy,
		Polished,
		Improved,
		Crafted,
		Superior,
		Enchanted,
		Epic,
		Legendary,
	}

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;
	int mBaseItemID;
	InvBaseItem mBaseItem;

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItemID = id;
		mBaseItem = bi;
	}

	public InvBaseItem baseItem
	{
		get
		{
			if (mBaseItem == null)
			{
				mBaseItem = InvDatabase.FindByID(mBaseItemID);
			}
			return mBaseItem;
		}
	}

	public string name
	{
		get { return (baseItem != null) ? quality + " " + baseItem.name : null; }
	}
}
