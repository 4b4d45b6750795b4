// Stand-in for NGUI: a clipped panel whose contents can be scrolled. Scrolling moves the panel's
// transform and shifts its clip range the other way, so the clip region stays put on screen.
// ResetPosition scrolls back to where the panel started.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	bool mStarted;
	Vector3 mStartPos;
	Vector4 mStartClip;

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartPos = transform.localPosition;
			UIPanel panel = GetComponent<UIPanel>();
			mStartClip = (panel != null) ? panel.clipRange : Vector4.zero;
		}
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPos;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipRange = mStartClip;
		}
	}

	// Scrolls so that the given world point sits at the centre of the clip region.
	public void MoveToShow(Vector3 worldPos)
	{
		Remember();
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 clip = (panel != null) ? panel.clipRange : Vector4.zero;
		Vector3 local = transform.InverseTransformPoint(worldPos);
		Vector3 scale = transform.localScale;
		Vector3 delta = new Vector3((clip.x - local.x) * scale.x, (clip.y - local.y) * scale.y, 0f);
		transform.localPosition += delta;
		if (panel != null)
		{
			clip.x -= delta.x / scale.x;
			clip.y -= delta.y / scale.y;
			panel.clipRange = clip;
		}
	}
}
