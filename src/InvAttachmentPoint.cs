/*
 * Holds at most one instantiated prefab as a child of this transform, keyed by the prefab it came
 * from.
 */
using UnityEngine;

/// <summary>
/// Add this script to an empty game object to make it act as an attachment point.
/// </summary>
[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour {
	/// <summary>
	/// Slot that this item will be equipped to.
	/// </summary>
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified prefab to this transform.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Passing the same prefab as last time returns the existing child untouched; a new prefab,
		// or null, destroys the old child first.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;
			if (mChild != null) { Destroy(mChild); }

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;
				Transform ct = mChild.transform;
				ct.parent = t;
				// Resetting the local values after parenting makes the child sit exactly on the
				// attachment point at unit scale.
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
