// Stand-in for NGUI: tweens the color of the widget on the object from "from" to "to".
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	public Color color
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
			return (mWidget != null) ? mWidget.color : Color.white;
		}
		set
		{
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
			if (mWidget != null)
			{
				mWidget.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}
}
