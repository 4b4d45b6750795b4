/*
 * Adds a win count, a damage-taken limit, a time limit and a player name to the shared definition.
 * The damage and time targets stay -1 when their elements are absent.
 */
using System.Xml;

public class HdAchievementPlayerVictoryData : HdAchievementData
{
	private int mTargetWinCount;
	private int mTargetDamageTaken;
	private int mTargetTime;
	private string mTargetPlayerName;
		
    public HdAchievementPlayerVictoryData(XmlNode node) : base(node)
    {
		mTargetWinCount = HdXmlUtils.GetInt(node, "target_count", 0);
		mTargetDamageTaken = HdXmlUtils.GetInt(node, "target_damage_taken", -1);
		mTargetTime = HdXmlUtils.GetInt(node, "target_time_in_sec", -1);
		mTargetPlayerName = HdXmlUtils.GetString(node, "player_name", string.Empty);
		
		// Adds the three victory targets under their element names. None of these keys exists in
		// the base dictionary, so Dictionary.Add does not throw.
		mListOfTargetProperties.Add("target_count", mTargetWinCount);
		mListOfTargetProperties.Add("target_damage_taken", mTargetDamageTaken);
		mListOfTargetProperties.Add("target_time_in_sec", mTargetTime);
    }

	public int TargetWinCount {
		get {
			return this.mTargetWinCount;
		}
	}

	public int TargetTime {
		get {
			return this.mTargetTime;
		}
	}

	public int TargetDamageTaken {
		get {
			return this.mTargetDamageTaken;
		}
	}
	
	public string PlayerName {
		get {
			return this.mTargetPlayerName;
		}
	}
}
