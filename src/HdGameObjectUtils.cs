/*
 * Scene hierarchy helpers that read and change Transform parent links: an ancestor path, the root,
 * reparenting without a local move, and finding, listing or destroying descendants. No state is
 * kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HdGameObjectUtils 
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
			fullPath = parent.gameObject.name + "|" + fullPath;
			parent = parent.parent;
		}

		return fullPath;
	}

	public static GameObject GetRoot(GameObject gameObject)
	{
		GameObject iter = gameObject;
		
		while (true)
		{
			// Climbs one parent per pass until an object has none. A null argument throws instead
			// of returning null.
			Transform parent = iter.transform.parent;
			if (parent == null)
			{
				return iter;
			}
			
			iter = parent.gameObject;
		}
	}

	public static void AddChild(GameObject parent, GameObject child)
	{
		// Setting transform.parent keeps world position, rotation and scale, so all three local
		// values are saved and restored to keep the same local pose under the new parent.
		Vector3 localPos = child.transform.localPosition;
		Vector3 localScale = child.transform.localScale;
		Quaternion localRot = child.transform.localRotation;
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPos;
		child.transform.localScale = localScale;
		child.transform.localRotation = localRot;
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
		// The search is depth-first and checks the given object before its children, so it can
		// return parent itself. A null parent throws.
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
		
		foreach (Transform child in parent.transform)
		{
			destroyList.Add(child.gameObject);
		}
		
		foreach (GameObject child in destroyList)
		{
			// Detaching empties childCount at once, since Object.Destroy only takes effect at the
			// end of the frame.
			child.transform.parent = null;
			Object.Destroy(child);
		}
	}

	public static List<GameObject> GetAllChildrenRecursively(GameObject root)
	{
		List<GameObject> result = new List<GameObject>();
		
		foreach (Transform child in root.transform)
		{
			// The list is in pre-order and leaves out root: for children A (holding A1) and B the
			// result is A, A1, B.
			result.Add(child.gameObject);
			result.AddRange(GetAllChildrenRecursively(child.gameObject));
		}
		
		return result;
	}
}
