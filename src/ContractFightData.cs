/*
 * One contract fight (sword for hire) from ContractFightEventData.xml: its scene and enemy pool,
 * and how many of the event's stages the player has cleared, which is saved in the profile.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ContractFightData
{
    private string mId;
    private string mSceneData;
    private int mEnemyCount;
    private List<string> mEnemyPool;
    private int mCurrentStage;

    public ContractFightData(XmlNode node)
    {
        mId = HdXmlUtils.GetString(node, "cf_id", string.Empty);
        mSceneData = HdXmlUtils.GetString(node, "scene", string.Empty);
        mEnemyCount = HdXmlUtils.GetInt(node, "enemy_count", 1);
        mEnemyPool = new List<string>(HdXmlUtils.GetStringArray(node, "enemies"));
        mCurrentStage = 0;
    }

    /// <summary>
    /// Draws the enemies of the next fight at random from the pool.
    /// </summary>
    public List<string> PickEnemies()
    {
        List<string> picked = new List<string>();
        for (int i = 0; i < mEnemyCount && mEnemyPool.Count > 0; i++)
        {
            picked.Add(mEnemyPool[Random.Range(0, mEnemyPool.Count)]);
        }
        return picked;
    }

    public string Id
    {
        get { return mId; }
    }

    public string SceneData
    {
        get { return mSceneData; }
    }

    public int CurrentStage
    {
        get { return mCurrentStage; }
        set { mCurrentStage = value; }
    }
}
