/*
 * Adds a target streak and an event id. HdAchievementPlayerStreak counts a win only when the
 * current battle's name equals this event id.
 */
using System.Xml;

public class HdAchievementPlayerStreakData : HdAchievementData
{
	private int mTargetStreak;
	private string mEventId;
	
    public HdAchievementPlayerStreakData(XmlNode node) : base(node)
    {
		mTargetStreak = HdXmlUtils.GetInt(node, "target_streak", 0);
		mEventId = HdXmlUtils.GetString(node, "event_id", string.Empty);
    }
	
	public int TargetStreak {
		get {
			return this.mTargetStreak;
		}
	}

	public string EventId {
		get {
			return this.mEventId;
		}
	}
}
