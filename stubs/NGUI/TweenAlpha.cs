// Stand-in for NGUI: tweens the alpha of the widget on the object from "from" to "to".
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIWidget mWidget;

	public float alpha
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
			return (mWidget != null) ? mWidget.alpha : 1f;
		}
		set
		{
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
			if (mWidget != null)
			{
				mWidget.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}
