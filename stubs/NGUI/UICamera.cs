// Stand-in for NGUI (customised 2.x): the camera that turns touches into UI events. Here the
// events come from the stand-in-only entries SimulateClick/SimulatePress/SimulateDrop, which send to the
// touched object what NGUI sends: OnPress(true), OnPress(false), the maker's OnRelease(true),
// then OnClick. An object whose collider is switched off takes no touch, as in NGUI.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	public static GameObject selectedObject;

	// Stand-in-only: a full tap on the object. False when the object can take no touch.
	public static bool SimulateClick(GameObject go)
	{
		if (!SimulatePress(go, true))
		{
			return false;
		}
		SimulatePress(go, false);
		return true;
	}

	// Stand-in-only: a drag of the object ended over the target: OnPress(true), OnDrag, the target's
	// OnDrop(object), then OnPress(false) on the object.
	public static bool SimulateDrop(GameObject go, GameObject target)
	{
		if (!SimulatePress(go, true))
		{
			return false;
		}
		go.SendMessage("OnDrag", new Vector2(1f, 1f), SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// Stand-in-only: the touch going down on the object (pressed) or lifting off it (released,
	// which also sends OnRelease(true) and OnClick).
	public static bool SimulatePress(GameObject go, bool pressed)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		Collider col = go.collider;
		if (col != null && !col.enabled)
		{
			return false;
		}
		if (pressed)
		{
			hoveredObject = go;
			selectedObject = go;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (go != null)
			{
				go.SendMessage("OnRelease", true, SendMessageOptions.DontRequireReceiver);
			}
			if (go != null)
			{
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
		return true;
	}
}
