/*
 * Adds a target score, a fight type and an event id to the shared definition.
 * HdAchievementPlayerScore skips combat results while the fight type is None.
 */
using System.Xml;

public class HdAchievementPlayerScoreData : HdAchievementData
{	
	private int mTargetScore;
	private BattleType mFightType;
	private string mEventName;
	private string mEventId;
	
    public HdAchievementPlayerScoreData(XmlNode node) : base(node)
    {	
		mTargetScore = HdXmlUtils.GetInt(node, "target_score", 0);
		string type = HdXmlUtils.GetString(node, "fight_type", string.Empty);
		// When "fight_type" is missing or does not match a BattleType name, the type falls back to
		// None.
		if (!HdUtils.stringToEnum<BattleType>(type, out mFightType))
		{
			mFightType = BattleType.None;
		}
		mEventId = HdXmlUtils.GetString(node, "event_id", string.Empty);
    }

    public int TargetScore {
        get {
            return this.mTargetScore;
        }
    }

    public BattleType FightType {
        get {
            return this.mFightType;
        }
        set
        {
            this.mFightType = value;
        }
    }

    public string EventId {
        get {
            return this.mEventId;
        }
    }
}
