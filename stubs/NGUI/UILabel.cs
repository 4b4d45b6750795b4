// Stand-in for NGUI: a text label drawn with a UIFont. Keeps its text and layout settings; the
// printed size comes from UIFont's plain metric. Draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth = 0;
	[SerializeField] bool mShrinkToFit = false;

	public UIFont font
	{
		get { return mFont; }
		set { mFont = value; mChanged = true; }
	}

	public string text
	{
		get { return mText; }
		set
		{
			string val = value ?? "";
			if (mText != val)
			{
				mText = val;
				mChanged = true;
			}
		}
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; mChanged = true; }
	}

	public bool shrinkToFit
	{
		get { return mShrinkToFit; }
		set { mShrinkToFit = value; mChanged = true; }
	}

	public override Material material
	{
		get { return (mFont != null) ? mFont.material : null; }
		set { }
	}

	public override Vector2 relativeSize
	{
		get { return UIFont.PrintedSize(mText); }
	}

	public override string ScreenText
	{
		get { return "label \"" + mText + "\""; }
	}
}
