/*
 * Helpers for walking and editing the scene hierarchy: building an ancestor path, reparenting, and
 * finding or destroying children. Every method works only through Transform parent and child
 * links, so nothing is kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectUtils
{
	// Returns a string that is the full "path" of the game object in the hierarchy,
	// specified as a list of all its ancestors from the root node separated by a
	// "|" delimiter (an unusual character to have as part of a node name) followed
	// by the node name.
	public static string GetFullPath(GameObject gameObject)
	{
		if (gameObject == null)
		{
			return "<null>";
		}

		string fullPath = gameObject.name;
		Transform parent = gameObject.transform.parent;

		while (parent != null)
		{
			// Each ancestor is prepended, so the path reads from the root down: Root > Arm > Hand
			// gives "Root|Arm|Hand".
			fullPath = parent.gameObject.name + "|" + fullPath;
			parent = parent.parent;
		}

		return fullPath;
	}

	public static void AddChild(GameObject parent, GameObject child)
	{
		// Setting transform.parent keeps the world position. The old local position is saved and
		// restored so the child keeps its offset under the new parent; rotation and scale are not
		// restored.
		Vector3 localPos = child.transform.localPosition;
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPos;
	}

	public static GameObject FindChild(GameObject parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		Transform trans = parent.transform.Find(name);
		if (trans == null)
		{
			return null;
		}
		return trans.gameObject;
	}

	public static GameObject FindChildRecursively(GameObject parent, string name)
	{
		if (parent.gameObject.name == name)
		{
			return parent.gameObject;
		}

		foreach (Transform child in parent.transform)
		{
			GameObject result = FindChildRecursively(child.gameObject, name);
			if (result != null)
			{
				return result;
			}
		}

		return null;
	}

	public static void DestroyAllChildren(GameObject parent)
	{
		List<GameObject> destroyList = new List<GameObject>(parent.transform.childCount);
		
		// Children are copied out first because detaching them inside this loop would change the
		// collection being enumerated.
		foreach (Transform child in parent.transform)
		{
			destroyList.Add(child.gameObject);
		}
		
		foreach (GameObject child in destroyList)
		{
			child.transform.parent = null;
			Object.Destroy(child);
		}
	}
}
