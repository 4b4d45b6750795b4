// Stand-in for NGUI (customised 2.x): lays out its children in cells. Reposition places the
// active children row by row (or column by column), cellWidth by cellHeight apart. The maker's
// additions: rootOffsetX shifts every cell along x; IsVariableHeight stacks children by their own
// height; ResetGrid scrolls the enclosing draggable panel back to its start; DestoryChildren
// removes every child; DragToItem/DragToPosition scroll the enclosing panel to a child or a point.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;
	public float rootOffsetX = 0f;
	public bool IsVariableHeight = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	List<Transform> GetLaidOutChildren()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child != null && (!hideInactive || child.gameObject.activeSelf))
			{
				list.Add(child);
			}
		}
		if (sorted)
		{
			list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		}
		return list;
	}

	public void Reposition()
	{
		List<Transform> list = GetLaidOutChildren();
		int x = 0;
		int y = 0;
		float stackedY = 0f;
		foreach (Transform child in list)
		{
			float depth = child.localPosition.z;
			float posY;
			if (IsVariableHeight && arrangement == Arrangement.Vertical)
			{
				posY = stackedY;
				stackedY -= ChildHeight(child);
			}
			else
			{
				posY = 0f - cellHeight * ((arrangement == Arrangement.Horizontal) ? y : x);
			}
			float posX = ((arrangement == Arrangement.Horizontal) ? cellWidth * x : cellWidth * y) + rootOffsetX;
			child.localPosition = new Vector3(posX, posY, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	float ChildHeight(Transform child)
	{
		UIWidget widget = child.GetComponentInChildren<UIWidget>();
		if (widget == null)
		{
			return cellHeight;
		}
		return widget.relativeSize.y * widget.cachedTransform.localScale.y;
	}

	public void ResetGrid()
	{
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (panel != null)
		{
			panel.ResetPosition();
		}
	}

	public void DestoryChildren()
	{
		List<GameObject> children = new List<GameObject>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			children.Add(t.GetChild(i).gameObject);
		}
		foreach (GameObject child in children)
		{
			NGUITools.Destroy(child);
		}
	}

	public void DragToItem(int index, float strength)
	{
		if (index < 0 || index >= transform.childCount)
		{
			return;
		}
		DragToPosition(transform.GetChild(index).position, strength);
	}

	public void DragToPosition(Vector3 worldPos, float strength)
	{
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (panel != null)
		{
			panel.MoveToShow(worldPos);
		}
	}
}
