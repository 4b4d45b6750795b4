// Stand-in-only part of the NGUI stand-in: the text renderer. Print() returns "the screen": one
// line for each active object that shows a widget or is a button, in hierarchy order, with its
// path, what each enabled and visible widget on it shows (label/text/sprite/texture), and
// "[button]" ("[button off]" while its collider is switched off). A button is an object with a
// UIButton* or UIImageButton component, or with a collider under a UI anchor, panel or camera. A turned
// widget adds "rotation N" (its z angle in degrees, counter-clockwise).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class UIScreenPrinter
{
	public static string Print()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Object obj in Object.FindObjectsOfType(typeof(Transform)))
		{
			Transform t = obj as Transform;
			if (t != null && t.parent == null && t.gameObject.activeSelf)
			{
				PrintTree(t, t.name, false, sb);
			}
		}
		return sb.ToString();
	}

	static void PrintTree(Transform t, string path, bool underUI, StringBuilder sb)
	{
		GameObject go = t.gameObject;
		underUI = underUI || go.GetComponent<UIAnchor>() != null || go.GetComponent<UIPanel>() != null
			|| go.GetComponent<UICamera>() != null;

		List<string> shown = new List<string>();
		bool button = false;
		foreach (Component comp in go.GetComponents<Component>())
		{
			UIWidget widget = comp as UIWidget;
			if (widget != null)
			{
				if (widget.enabled && widget.alpha > 0f)
				{
					shown.Add(widget.ScreenText);
				}
				continue;
			}
			string typeName = (comp != null) ? comp.GetType().Name : "";
			if (typeName.StartsWith("UIButton") || typeName == "UIImageButton" || (underUI && comp is Collider))
			{
				button = true;
			}
		}
		if (shown.Count > 0 || button)
		{
			sb.Append(path);
			foreach (string s in shown)
			{
				sb.Append(' ').Append(s);
			}
			if (shown.Count > 0 && Mathf.RoundToInt(t.localEulerAngles.z) % 360 != 0)
			{
				sb.Append(" rotation ").Append(Mathf.RoundToInt(t.localEulerAngles.z) % 360);
			}
			if (button)
			{
				Collider col = go.collider;
				sb.Append((col != null && !col.enabled) ? " [button off]" : " [button]");
			}
			sb.Append('\n');
		}

		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				PrintTree(child, path + "/" + child.name, underUI, sb);
			}
		}
	}
}
