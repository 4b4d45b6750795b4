// Stand-in for the SysFont plugin's UISysFontLabel with the maker's additions: an NGUI widget
// that shows text in a system font. It keeps the text and its settings and measures the text
// (SystemTexture) whenever they change, with the per-language parameters that the delegate given
// to SetLocalizationParametersDelegate supplies. No pixels are drawn.
using System.Collections.Generic;
using UnityEngine;

public class UISysFontLabel : UIWidget
{
	public delegate bool LocalizationParametersDelegate(string fontName, ref float pointScale,
		ref float geometryScale, ref float heightCorrection);

	static LocalizationParametersDelegate sLocalizationParameters;
	static List<UISysFontLabel> sInstances = new List<UISysFontLabel>();

	[SerializeField] string mText = "";
	[SerializeField] string mFontName = "Helvetica";
	[SerializeField] int mFontSize = 36;
	[SerializeField] SysFont.Alignment mAlignment = SysFont.Alignment.Left;
	[SerializeField] int mMaxWidthPixels = 2048;
	[SerializeField] int mMaxHeightPixels = 2048;
	[SerializeField] bool mIsOutline = false;
	[SerializeField] Color mOutlineColor = Color.black;

	SysFontTexture mTexture = new SysFontTexture();
	bool mForceUpdate;
	bool mDirty = true;
	float mGeometryScale = 1f;

	// The new parameters apply to every live label at its next update.
	public static void SetLocalizationParametersDelegate(LocalizationParametersDelegate callback)
	{
		sLocalizationParameters = callback;
		foreach (UISysFontLabel label in sInstances)
		{
			label.mDirty = true;
		}
	}

	// Once a frame: measures again every live label whose text or settings changed.
	public static void UpdateInstances()
	{
		sInstances.RemoveAll(delegate(UISysFontLabel label) { return label == null; });
		foreach (UISysFontLabel label in sInstances.ToArray())
		{
			label.Update();
		}
	}

	public string Text
	{
		get { return mText; }
		set { SetField(ref mText, value ?? ""); }
	}

	public string FontName
	{
		get { return mFontName; }
		set { SetField(ref mFontName, value); }
	}

	public int FontSize
	{
		get { return mFontSize; }
		set { SetField(ref mFontSize, value); }
	}

	public SysFont.Alignment Alignment
	{
		get { return mAlignment; }
		set { SetField(ref mAlignment, value); }
	}

	public int MaxWidthPixels
	{
		get { return mMaxWidthPixels; }
		set { SetField(ref mMaxWidthPixels, value); }
	}

	public int MaxHeightPixels
	{
		get { return mMaxHeightPixels; }
		set { SetField(ref mMaxHeightPixels, value); }
	}

	public bool IsOutline
	{
		get { return mIsOutline; }
		set { SetField(ref mIsOutline, value); }
	}

	public Color OutlineColor
	{
		get { return mOutlineColor; }
		set { SetField(ref mOutlineColor, value); }
	}

	// Setting it measures the text now instead of at the next frame's Update.
	public bool ForceUpdate
	{
		get { return mForceUpdate; }
		set
		{
			mForceUpdate = value;
			mDirty = true;
			Update();
		}
	}

	public SysFontTexture SystemTexture
	{
		get
		{
			Update();
			return mTexture;
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			SysFontTexture tex = SystemTexture;
			return new Vector2(tex.TextWidthPixels, tex.TextHeightPixels) * mGeometryScale;
		}
	}

	void SetField<T>(ref T field, T value)
	{
		if (!EqualityComparer<T>.Default.Equals(field, value))
		{
			field = value;
			mDirty = true;
			mChanged = true;
		}
	}

	void Awake()
	{
		if (!sInstances.Contains(this))
		{
			sInstances.Add(this);
		}
	}

	void OnDestroy()
	{
		sInstances.Remove(this);
	}

	public void Update()
	{
		if (!mDirty)
		{
			return;
		}
		mDirty = false;
		float pointScale = 1f;
		float geometryScale = 1f;
		float heightCorrection = 1f;
		if (sLocalizationParameters != null)
		{
			sLocalizationParameters(mFontName, ref pointScale, ref geometryScale, ref heightCorrection);
		}
		mGeometryScale = geometryScale;
		// A new texture each time, so a cloned label never shares one with its original.
		mTexture = new SysFontTexture();
		mTexture.Update(mText, mFontSize * pointScale, heightCorrection, mMaxWidthPixels, mMaxHeightPixels);
	}

	public override string ScreenText
	{
		get { return "text \"" + mText + "\""; }
	}
}
