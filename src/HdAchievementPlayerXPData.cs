/*
 * Adds an experience target, read from the "target" element and 0 when absent.
 */
using System.Xml;

public class HdAchievementPlayerXPData : HdAchievementData
{
	private int mTargetXP;
	
    public HdAchievementPlayerXPData(XmlNode node) : base(node)
    {
		mTargetXP = HdXmlUtils.GetInt(node, "target", 0);	
    }
	
	public int TargetXP {
		get {
			return this.mTargetXP;
		}
	}
}
