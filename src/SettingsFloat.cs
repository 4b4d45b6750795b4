/*
 * A float setting with optional bounds, a default and a step of 1 unless set. The Value setter
 * clamps to whichever bounds are set, then calls onChange. The ratio methods map the value to and
 * from [0,1] across the bounds.
 */
using System.Xml;

public class SettingsFloat : SettingsValue
{
	public SettingsFloat()
	{
	}

	~SettingsFloat()
	{
	}

	public void setMin(float min)
	{
		mMin = min;
		mIsMin = true;
	}

	public void setMax(float max)
	{
		mMax = max;
		mIsMax = true;
	}

	public void setDefault(float defValue)
	{
		mDefault = defValue;
	}

	public void setStep(float stepValue)
	{
		mStep = stepValue;
	}

	public override bool isDefault()
	{
		// Comparing printed text treats any value that prints the same as the default as equal to
		// it.
		return (mValue.ToString() == mDefault.ToString());
	}

	public override bool isRanged()
	{
		bool truth = true;
		// == binds tighter than &&, so this is true only when both bounds are set.
		return (mIsMin && mIsMax == truth); 
	}

	public override void setFromUserData(XmlNode node)
	{
		if (!float.TryParse(HdXmlUtils.GetString(node, "value"), out mValue))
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

	public override string ToString()
	{
		string result = string.Format("{0:0.00}", mValue);
		return result;
	}

	public override float getRatio()
	{
		float dist = mMax - mMin;
		if (dist == 0.0f)
		{
			return 0.0f;
		}

		// With bounds 0 to 10, a value of 2.5 gives 0.25; unset bounds are both 0 and give 0.
		return (mValue - mMin) / dist;
	}

	public override void setFromRatio(float ratio)
	{
		ratio = HdMath.Clamp<float>(ratio, 0.0f, 1.0f);

		float newValue = mMin + ((mMax - mMin) * ratio);
		Value = newValue;
	}

	public float Value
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

	public float Step
	{
		get { return mStep; }
	}

	//////////////

	private float mMin;
	private float mMax;
	private float mDefault;
	private float mValue;
	private float mStep = 1.0f;

	private bool mIsMin;
	private bool mIsMax;
}
