// Stand-in for NGUI (customised 2.x): a sprite from an atlas, named by spriteName. Keeps the sprite
// name, atlas, fill amount and, as the maker's addition, prevColor: the color it had before the
// last change. Draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;
	[SerializeField] bool mFillCenter = true;
	protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);
	Color mPrevColor = Color.white;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mChanged = true;
			}
		}
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val)
			{
				mFillAmount = val;
				mChanged = true;
			}
		}
	}

	public bool fillCenter
	{
		get { return mFillCenter; }
		set { mFillCenter = value; }
	}

	public Color prevColor
	{
		get { return mPrevColor; }
	}

	public override Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mPrevColor = mColor;
				mColor = value;
				mChanged = true;
			}
		}
	}

	public override Material material
	{
		get { return (mAtlas != null) ? mAtlas.spriteMaterial : null; }
		set { }
	}

	public virtual void UpdateUVs(bool force)
	{
		mChanged = true;
	}

	public override string ScreenText
	{
		get { return "sprite \"" + mSpriteName + "\""; }
	}
}
