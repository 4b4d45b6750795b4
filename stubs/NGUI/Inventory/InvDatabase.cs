// Stand-in for NGUI's inventory example: a database of base items. Every enabled database is in
// the static list; FindByID looks an item up by its id in all of them.
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
	static List<InvDatabase> mList = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static List<InvDatabase> list
	{
		get { return mList; }
	}

	void OnEnable()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in mList)
		{
			foreach (InvBaseItem item in db.items)
			{
				if (item.id16 == id)
				{
					return item;
				}
			}
		}
		return null;
	}
}
