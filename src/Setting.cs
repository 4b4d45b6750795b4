/*
 * Typed settings loaded from XML elements: each SettingsItem reads the id, name, onchange and type
 * attributes, then builds one SettingsValue subclass for that type and delegates default, step,
 * user-data and ratio operations to it. Each value keeps a back-reference to its item and raises
 * changedEvent through onChange whenever its Value setter runs. SettingsString is the only
 * concrete value shown; it has no range or step, so increment, decrement and ratio calls leave it
 * unchanged. An item must be built from its XML node before any delegating method is used, because
 * mValue is only created during construction.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class SettingsItem
{
    public string id { get { return mId; } }
    public string name { get { return mName; } }
    public string funcName { get { return mFuncName; } }
    public SettingsValue value { get { return mValue; } }
    public Type type { get { return mType; } }

    private string mName;
    private string mId;
    private Type mType;
    private SettingsValue mValue;
    // the name of the function that is trigger when setting's value changed 
    private string mFuncName;

    public enum Type
    {
        Float,
        Int,
        Bool,
        String
    }

    /// <summary>
    /// Reads the descriptive attributes first, then dispatches on type. A type outside the four
    /// cases creates no value object and leaves mValue null, so the delegating methods and the asX
    /// casts need a recognized type.
    /// </summary>
    public SettingsItem(XmlNode node)
    {
        mId = HdXmlUtils.GetString(node, "id", null);
        mName = HdXmlUtils.GetString(node, "name", null);
        mFuncName = HdXmlUtils.GetString(node, "onchange", null);

        // Parse as an enumerated value.
        EnumUtils.stringToEnum(HdXmlUtils.GetString(node, "type", "Invalid"), out mType);

        switch (mType)
        {
            case Type.Float:
                parseAsFloat(node);
                break;
            case Type.Int:
                parseAsInt(node);
                break;
            case Type.Bool:
                parseAsBool(node);
                break;
            case Type.String:
                parseAsString(node);
                break;
            default:
                break;
        }
    }

    ~SettingsItem() { }

    public void setToDefault()
    {
        mValue.setToDefault();
    }

    public void increment()
    {
        mValue.increment();
    }

    public void decrement()
    {
        mValue.decrement();
    }

    public void setFromUserData(XmlNode node)
    {
        mValue.setFromUserData(node);
    }

    /// <summary>
    /// Each asX cast returns null when the item holds a different value type, so callers should
    /// check the result.
    /// </summary>
    public SettingsFloat asFloat()
    {
        return mValue as SettingsFloat;
    }

    public SettingsBool asBool()
    {
        return mValue as SettingsBool;
    }

    public SettingsInt asInt()
    {
        return mValue as SettingsInt;
    }

    public SettingsString asString()
    {
        return mValue as SettingsString;
    }

    /// <summary>
    /// Only the name and the value's ToString appear in the output, because the id argument fills
    /// no placeholder.
    /// </summary>
    public void debugPrint()
    {
        Debug.Log(string.Format("setting:'{1}' value:{2}\n",
            mId,
            mName,
            mValue)
            );
    }

    /// <summary>
    /// Missing or unparsable min, max and step attributes leave those limits untouched on the
    /// value. The default falls back to flMin, which TryParse sets to 0 on failure. A node with
    /// neither default nor min therefore starts at 0, and one with min="2" and no default starts at
    /// 2. The current value always starts equal to the default.
    /// </summary>
    void parseAsFloat(XmlNode node)
    {
        SettingsFloat value = new SettingsFloat();
        value.setItem(this);

        mValue = value;
        float flMin;

        if (float.TryParse(HdXmlUtils.GetString(node, "min", null), NumberStyles.Float, CultureInfo.InvariantCulture, out flMin))
        {
            value.setMin(flMin);
        }

        float flMax;

        if (float.TryParse(HdXmlUtils.GetString(node, "max", null), NumberStyles.Float, CultureInfo.InvariantCulture, out flMax))
        {
            value.setMax(flMax);
        }

        float flDefault;

        if (!float.TryParse(HdXmlUtils.GetString(node, "default", null), NumberStyles.Float, CultureInfo.InvariantCulture, out flDefault))
        {
            flDefault = flMin;
        }

        float flStep;

        if (float.TryParse(HdXmlUtils.GetString(node, "step", null), NumberStyles.Float, CultureInfo.InvariantCulture, out flStep))
        {
            value.setStep(flStep);
        }

        float flVal = flDefault;

        value.setDefault(flDefault);
        value.Value = flVal;
    }

    /// <summary>
    /// Follows the same rules as parseAsFloat but parses integers, so a text such as "1.5" fails
    /// int.TryParse and is treated as absent.
    /// </summary>
    void parseAsInt(XmlNode node)
    {
        SettingsInt value = new SettingsInt();
        value.setItem(this);

        mValue = value;
        int intMin;

        if (int.TryParse(HdXmlUtils.GetString(node, "min", null), out intMin))
        {
            value.setMin(intMin);
        }

        int intMax;

        if (int.TryParse(HdXmlUtils.GetString(node, "max", null), out intMax))
        {
            value.setMax(intMax);
        }

        int intDefault;

        if (!int.TryParse(HdXmlUtils.GetString(node, "default", null), out intDefault))
        {
            intDefault = intMin;
        }

        int intStep;

        if (int.TryParse(HdXmlUtils.GetString(node, "step", null), out intStep))
        {
            value.setStep(intStep);
        }

        int intVal = intDefault;

        value.setDefault(intDefault);
        value.Value = intVal;
    }

    /// <summary>
    /// An absent or unparsable default becomes false, because bool.TryParse outputs false on
    /// failure. A valid value attribute overrides the default as the starting value, so
    /// default="true" value="false" starts false.
    /// </summary>
    void parseAsBool(XmlNode node)
    {
        SettingsBool value = new SettingsBool();
        value.setItem(this);

        mValue = value;
        bool def;
        bool.TryParse(HdXmlUtils.GetString(node, "default", null), out def);

        bool val;

        if (!bool.TryParse(HdXmlUtils.GetString(node, "value", null), out val))
        {
            val = def;
        }

        value.setDefault(def);
        value.Value = val;
    }

    /// <summary>
    /// Unlike the numeric types, a missing default stays null, so both mDefault and the value are
    /// null when neither attribute is present.
    /// </summary>
    void parseAsString(XmlNode node)
    {
        SettingsString value = new SettingsString();
        value.setItem(this);

        mValue = value;

        string def = HdXmlUtils.GetString(node, "default", null);
        string val = HdXmlUtils.GetString(node, "value", null);

        if (val == null)
        {
            val = def;
        }

        value.setDefault(def);
        value.Value = val;
    }
}
/// <summary>
/// String setting with no range: increment, decrement and ratio operations leave the value
/// unchanged, and getRatio always reports 1.
/// </summary>
public class SettingsString : SettingsValue
{
    string mDefault = string.Empty;
    string mValue = string.Empty;
    public SettingsString() { }
    ~SettingsString() { }

    /// <summary>
    /// When the value attribute is absent, Value is assigned twice, so changedEvent handlers see
    /// null first and then the default.
    /// </summary>
    public override void setFromUserData(XmlNode node)
    {
        Value = HdXmlUtils.GetString(node, "value", null);

        if (Value == null)
        {
            Value = mDefault;
        }
    }

    public void setDefault(string defValue)
    {
        mDefault = defValue;
    }

    /// <summary>
    /// String == compares contents, so an equal string loaded separately still counts as the
    /// default.
    /// </summary>
    public override bool isDefault()
    {
        return mValue == mDefault;
    }

    public override void setToDefault()
    {
        Value = mDefault;
    }

    public override void increment()
    {
        // No-op
    }

    public override void decrement()
    {
        // No-op
    }

    // Trivial accesors
    public override bool isRanged() { return false; }
    public override float getRatio() { return 1f; }
    public override void setFromRatio(float ratio) { } // No-op

    public override string ToString()
    {
        return mValue;
    }

    public string Value
    {
        get { return mValue; }
        // Every assignment raises changedEvent, even when the new string equals the current one.
        set { mValue = value; onChange(); }
    }
}
/// <summary>
/// Base class for typed setting values; subclasses raise changedEvent from their setters by calling
/// onChange.
/// </summary>
public abstract class SettingsValue
{
    public delegate void OnChanged(SettingsValue val);
    public event OnChanged changedEvent;

    protected SettingsItem mItem;
    public SettingsValue() { }
    ~SettingsValue() { }
    /// <summary>
    /// Links the value back to its owning item; SettingsItem calls this before assigning the first
    /// value.
    /// </summary>
    public void setItem(SettingsItem item) { mItem = item; }
    public virtual void toggle() { }

    public abstract bool isDefault();
    public abstract override string ToString();
    public abstract void setFromUserData(XmlNode node);
    public abstract void setToDefault();
    public abstract void increment();
    public abstract void decrement();
    public abstract bool isRanged();
    public abstract float getRatio();
    public abstract void setFromRatio(float ratio);

    protected void onChange()
    {
        // The null check skips raising the event when no handler has subscribed.
        if (changedEvent != null)
        {
            changedEvent(this);
        }
    }
}
