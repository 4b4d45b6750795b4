/*
 * Looks up enemy combo attack probabilities by mission type from XML data. OnDataLoaded parses one
 * table each from the story, champion_quest and contract_fight nodes. GetAttackProbability turns a
 * difficulty into a table index from 0 to 9 and dispatches to the table for the mission type. The
 * tables stay null until data loads.
 */
using UnityEngine;

public class HdEnemyAttackComboProbabilityManager : Singleton<HdEnemyAttackComboProbabilityManager>
{   
    private EnemyAttackComboProbability mStoryFightAttackProbability;
    private EnemyAttackComboProbability mGenericFightAttackProbability;
    private EnemyAttackComboProbability mContractFightAttackProbability;
    
    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader xmlDoc = new HdXmlReader(asset, assetPath);
        var doc = xmlDoc.GetDoc();
        ParseObjects(doc["probabilities"]);
    }
    
    public float GetAttackProbability(eMissionType missionType, EnemyAttackComboProbability.eType comboType, float difficulty)
    {
        // Difficulty is scaled to tenths, truncated toward zero, shifted down by one and clamped.
        // So 0.35 becomes 3.5, then 3, then index 2; 1.0 gives 9, anything below 0.2 gives 0, and
        // anything above 1.0 also gives 9.
        float d = difficulty * 10;
        int index = (int) d;
        index -= 1;
        index = Mathf.Clamp(index, 0, 9);
        return GetAttackProbability(missionType, comboType, index);
    }

    public float GetAttackProbability(eMissionType missionType, EnemyAttackComboProbability.eType comboType, int index)
    {
        if(missionType == eMissionType.StoryMission)
        {
            return mStoryFightAttackProbability.GetProbability(comboType, index);
        }
        else if(missionType == eMissionType.GenericMission)
        {
            return mGenericFightAttackProbability.GetProbability(comboType, index);
        }
        else if(missionType == eMissionType.ContractFight)
        {
            return mContractFightAttackProbability.GetProbability(comboType, index);
        }
        // FightingPit, MultiplayerEvent and any other mission type have no table and get
        // probability 0.
        return 0;
    }
    
    void ParseObjects(System.Xml.XmlNode node)
    {
        mStoryFightAttackProbability = new EnemyAttackComboProbability(node["story"]);
        mGenericFightAttackProbability = new EnemyAttackComboProbability(node["champion_quest"]);
        mContractFightAttackProbability = new EnemyAttackComboProbability(node["contract_fight"]);
    }
}
