/*
 * GameObject hierarchy helpers. findChildRecursively (also an extension: go.findChildRecursively)
 * and findChild hand on to GameObjectUtils.FindChildRecursively (depth first by name) and FindChild
 * (a path such as "a/b" below the object). Each gives null when nothing matches.
 */
using UnityEngine;

public static class UnityUtils
{
	public static GameObject findChildRecursively(this GameObject root, string name)
	{
		return root == null ? null : GameObjectUtils.FindChildRecursively(root, name);
	}

	public static GameObject getChildObjectByName(GameObject root, string name)
	{
		return findChildRecursively(root, name);
	}

	public static GameObject findChild(GameObject root, string path)
	{
		return GameObjectUtils.FindChild(root, path);
	}

	public static GameObject getParent(GameObject obj)
	{
		if (obj == null || obj.transform.parent == null)
		{
			return null;
		}
		return obj.transform.parent.gameObject;
	}

	// Puts child under parent with an identity local transform.
	public static void AddChildAndResetXform(GameObject parent, GameObject child)
	{
		Transform transform = child.transform;
		transform.parent = parent.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void setLayerRecursively(GameObject obj, int layer, bool childrenOnly)
	{
		if (obj == null)
		{
			return;
		}
		if (!childrenOnly)
		{
			obj.layer = layer;
		}
		foreach (Transform child in obj.transform)
		{
			setLayerRecursively(child.gameObject, layer, false);
		}
	}

	// Puts a skinned object (e.g. a helmet) on a rig: each of its skinned renderers is bound to
	// the rig's bones of the same names, and the object goes under the rig.
	public static void AttachSkinnedObject(GameObject skinned, GameObject targetRig)
	{
		foreach (SkinnedMeshRenderer renderer in skinned.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			Transform[] bones = renderer.bones;
			for (int i = 0; i < bones.Length; ++i)
			{
				if (bones[i] == null)
				{
					continue;
				}
				GameObject rigBone = findChildRecursively(targetRig, bones[i].name);
				if (rigBone != null)
				{
					bones[i] = rigBone.transform;
				}
			}
			renderer.bones = bones;
			if (renderer.rootBone != null)
			{
				GameObject rigRoot = findChildRecursively(targetRig, renderer.rootBone.name);
				if (rigRoot != null)
				{
					renderer.rootBone = rigRoot.transform;
				}
			}
		}
		AddChildAndResetXform(targetRig, skinned);
	}
}
