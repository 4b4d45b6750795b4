/*
 * Pairs an item identifier string with a GameObject.
 */
using UnityEngine;

public class ScrollItemData
{
	public string ItemId;
	public GameObject ItemObject;
}
