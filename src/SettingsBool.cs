/*
 * A true/false setting with a default, saved only when it differs from that default. Increment and
 * decrement both flip it, and the ratio form maps false to 0 and true to 1.
 */
using System.Xml;

public class SettingsBool : SettingsValue
{
	public SettingsBool()
	{
	}

	~SettingsBool()
	{
	}

	public void setDefault(bool defValue)
	{
		mDefault = defValue;
	}

	public override bool isDefault()
	{
		return (mValue == mDefault);
	}

	public override bool isRanged()
	{
		return false;
	}

	public override void setFromUserData(XmlNode node)
	{
		// A successful parse writes the field directly, so onChange runs only when the fallback to
		// the default is taken.
		if (!bool.TryParse(HdXmlUtils.GetString(node, "value"), out mValue))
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
		toggle();
	}

	public override void decrement()
	{
		toggle();
	}

	public override float getRatio()
	{
		if (mValue)
		{
			return 1.0f;
		}

		return 0.0f;
	}

	public override void setFromRatio(float ratio)
	{
		// Below 0.5 is false: 0.49 gives false and 0.5 gives true.
		if (ratio < 0.5f)
		{
			mValue = false;
		}
		else
		{
			mValue = true;
		}
	}

	public override void toggle()
	{
		Value = !Value;
	}

	public bool Value
	{
		get
		{
			return mValue;
		}

		set
		{
			mValue = value;
			onChange();
		}
	}

	public override string ToString()
	{
		string result = string.Format("{0}", mValue);
		result = result.ToUpper();
		return result;
	}

	//////////////

	private bool mDefault;
	private bool mValue;
}
