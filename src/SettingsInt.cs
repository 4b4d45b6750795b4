/*
 * An integer setting with optional bounds, a default and a step of 1 unless set. The Value setter
 * clamps to whichever bounds are set, then calls onChange. The ratio methods map the value to and
 * from [0,1] across the bounds.
 */
using System.Xml;
using UnityEngine;

public class SettingsInt : SettingsValue
{
	public SettingsInt()
	{
	}

	~SettingsInt()
	{
	}

	public void setMin(int min)
	{
		mMin = min;
		mIsMin = true;
	}

	public void setMax(int max)
	{
		mMax = max;
		mIsMax = true;
	}

	public void setDefault(int defValue)
	{
		mDefault = defValue;
	}

	public override bool isDefault()
	{
		return (mValue == mDefault);
	}

	public override bool isRanged()
	{
		bool truth = true;
		return (mIsMin && mIsMax == truth); 
	}

	public override void setFromUserData(XmlNode node)
	{
		// A parsed value is stored without the setter's clamp and without onChange; only a failed
		// parse goes through the setter.
		if (!int.TryParse(HdXmlUtils.GetString(node, "value"), out mValue))
		{
			Value = mDefault;
		}
	}

	public override void setToDefault()
	{
		Value = mDefault;
	}

	public override void increment()
	{
		Value += mStep;
	}

	public override void decrement()
	{
		Value -= mStep;
	}

	public void setStep(int value)
	{
		mStep = value;
	}

	public override float getRatio()
	{
		// Casting to float avoids integer division: 3 within 0 to 10 gives 0.3.
		float dist = (float)mMax - (float)mMin;
		if (dist == 0.0f)
		{
			return 0.0f;
		}

		return ((float)mValue - (float)mMin) / dist;
	}

	public override void setFromRatio(float ratio)
	{
		ratio = HdMath.Clamp<float>(ratio, 0.0f, 1.0f);

		float newValue = mMin + ((mMax - mMin) * ratio);
		// The cast truncates toward zero: bounds 0 to 10 and ratio 0.25 give 2.5, stored as 2.
		Value = (int)newValue;
	}

	public override string ToString()
	{
		string result = string.Format("{0}", mValue);
		return result;
	}

	public int Value
	{
		get
		{
			return mValue;
		}

		set
		{
			mValue = value;
			if (mIsMin)
			{
				if (mValue < mMin)
				{
					mValue = mMin;
				}
			}
			if (mIsMax)
			{
				if (mValue > mMax)
				{
					mValue = mMax;
				}
			}
			onChange();
		}
	}

	//////////////

	private int mMin;
	private int mMax;
	private int mDefault;
	private int mValue;
	private int mStep = 1;

	private bool mIsMin;
	private bool mIsMax;
}
