/*
 * Extends the shared definition with an enemy id and a kill count read from "enemy_id" and
 * "target_count". An empty id lets any enemy count.
 */
using System.Xml;

public class HdAchievementDefeatEnemyData : HdAchievementData
{
	private string mEnemyId;
	private int mTargetCount;

    public HdAchievementDefeatEnemyData(XmlNode node) : base(node)
    {
		
		mEnemyId = HdXmlUtils.GetString(node, "enemy_id", string.Empty);
		mTargetCount = HdXmlUtils.GetInt(node, "target_count", 0);
    }
	
	public string EnemyId {
		get {
			return this.mEnemyId;
		}
	}

	public int TargetCount {
		get {
			return this.mTargetCount;
		}
	}
}
