/*
 * Adds a target count, read from target_count and 0 when absent, to the base achievement data
 * parsed from the same node.
 */
using System.Xml;


public class HdAchievementFPStreakData : HdAchievementData{
    private int mTargetCount;
    public HdAchievementFPStreakData(XmlNode node) : base(node)
    {
        mTargetCount = HdXmlUtils.GetInt(node, "target_count", 0);
    }
    public int TargetCount
    {
        get { return mTargetCount; }
    }

}
