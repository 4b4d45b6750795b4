// Stand-in for NGUI's inventory example: a clickable place that shows one item. A click swaps the
// item held by the pointer with the slot's item; the icon shows the observed item's icon.
using UnityEngine;

public abstract class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	static InvGameItem mDraggedItem;

	protected abstract InvGameItem observedItem { get; }

	protected abstract InvGameItem Replace(InvGameItem item);

	protected void OnClick()
	{
		mDraggedItem = Replace(mDraggedItem);
		UpdateView();
	}

	protected void Update()
	{
		UpdateView();
	}

	void UpdateView()
	{
		InvGameItem item = observedItem;
		InvBaseItem baseItem = (item != null) ? item.baseItem : null;
		if (icon != null)
		{
			icon.enabled = baseItem != null;
			icon.spriteName = (baseItem != null) ? baseItem.iconName : null;
		}
		if (label != null)
		{
			label.text = (item != null) ? item.name : "";
		}
	}
}
