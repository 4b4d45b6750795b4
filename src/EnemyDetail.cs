/*
 * Pairs an enemy data id with a difficulty level, either defaulted to an empty id and 0.1 or read
 * from the id and enemy_difficulty values of an XML node with the same fallbacks.
 */
using System.Text;
using System.Xml;

public class EnemyDetail
{
    private string mEnemyDataId;
    private float mDifficultyLevel;

    public EnemyDetail()
    {
        mEnemyDataId = string.Empty;
        mDifficultyLevel = 0.1f;
    }

    public EnemyDetail(XmlNode node)
    {
        mEnemyDataId = HdXmlUtils.GetString(node, "id", string.Empty);
        mDifficultyLevel = HdXmlUtils.GetFloat(node, "enemy_difficulty", 0.1f);
    }

    public string EnemyDataId
    {
        get { return mEnemyDataId; }
        set { mEnemyDataId = value; }
    }

    public float DifficultyLevel
    {
        get { return mDifficultyLevel; }
        set { mDifficultyLevel = value; }
    }
}
