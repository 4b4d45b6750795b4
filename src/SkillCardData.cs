/*
 * Holds a skill card type and a stack count, built either directly from a type or from XML. The
 * XML constructor reads the enum from its name in "type" and the count from "Count". The
 * percentage multiplier is 10 in both constructors and has no setter.
 */
using UnityEngine;
using System.Xml;

public class SkillCardData
{
	/// <summary>
	/// Values are explicit, so names and numbers stay fixed if the order changes.
	/// </summary>
	public enum eType
	{
		None = 0,
		Health = 1,
		Stamina = 2,
		Attack = 3,
		Accuracy = 4
	}
	
	#region member variable
	
	private eType mType;
	private int mCount;
	private float mPercentageMultiplier;
	
	#endregion
	
	public SkillCardData(eType type)
	{
		mType = type;
		mPercentageMultiplier = 10.0f;
		mCount = 0;
	}
	
	public SkillCardData(XmlNode node)
	{
		//Type
		if(!HdUtils.stringToEnum<eType>(HdXmlUtils.GetString(node, "type", string.Empty), out mType))
		{
		}
		
		// Count
		mCount = HdXmlUtils.GetInt(node, "Count", 0);
		
		mPercentageMultiplier = 10.0f;
	}
	
	#region properties
	
	public eType Type
	{
		get
		{
			return mType;
		}
	}
	
	public float PercentageMultiplier
	{
		get
		{
			return mPercentageMultiplier;
		}
	}
	
	/// <summary>
	/// The only mutable field; callers change the count after construction.
	/// </summary>
	public int Count
	{
		get
		{
			return mCount;
		}
		set
		{
			mCount = value;
		}
	}
	
	#endregion
}
