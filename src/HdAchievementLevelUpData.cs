/*
 * Adds a target level, read from "target_level" and 0 when absent, to the shared definition.
 */
using System.Xml;

public class HdAchievementLevelUpData : HdAchievementData
{
	private int mTargetLevel;
		
    public HdAchievementLevelUpData(XmlNode node) : base(node)
    {
		mTargetLevel = HdXmlUtils.GetInt(node, "target_level", 0);
	}
	
	public int TargetLevel {
		get {
			return this.mTargetLevel;
		}
	}
}
