/*
 * Holds the contract-fight (sword for hire) event from ContractFightEventData.xml: the contract
 * fights, and the ladder of stages they share. A contract's next stage is the number of stages it
 * has cleared (the last stage repeats once the ladder runs out); that stage gives the reward, the
 * enemies' difficulty, hit points, damage and animation speed. The combo probabilities are the
 * same for every stage. SaveData writes each contract's cleared stages under
 * contract_fight_high_scores and LoadData reads them back onto the contracts with the same cf_id,
 * so it must run after the definitions are parsed. Modelled on HdFightingPitEventDataManager.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HdContractFightEventDataManager : Singleton<HdContractFightEventDataManager>
{
    private class Stage
    {
        public int RewardSC;
        public int RewardXP;
        public float Difficulty;
        public float Damage;
        public float HitPoints;
        public float AnimSpeedGain;
    }

    private List<ContractFightData> mContractFights;
    private List<Stage> mStages;
    private int mCurrentFight;
    private int mFoughtStage;
    private float mCommonComboProbability = 0.6f;
    private float mUnCommonComboProbability = 0.3f;
    private float mRareComboProbability = 0.1f;
    private float mCounterAttackProbability = 0.5f;

    public HdContractFightEventDataManager()
    {
        mContractFights = new List<ContractFightData>();
        mStages = new List<Stage>();
        mCurrentFight = 0;
    }

    public void OnDataLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset asset = assetData as TextAsset;
        HdXmlReader xmlReader = new HdXmlReader(asset, assetPath);
        XmlNode root = xmlReader.GetDoc()["contract_fights"];

        XmlNode probabilities = root["probabilities"];
        mCommonComboProbability = HdXmlUtils.GetFloat(probabilities, "common", mCommonComboProbability);
        mUnCommonComboProbability = HdXmlUtils.GetFloat(probabilities, "uncommon", mUnCommonComboProbability);
        mRareComboProbability = HdXmlUtils.GetFloat(probabilities, "rare", mRareComboProbability);
        mCounterAttackProbability = HdXmlUtils.GetFloat(probabilities, "counter_attack", mCounterAttackProbability);

        XmlNode stages = root["stages"];
        for (XmlNode node = stages != null ? stages.FirstChild : null; node != null; node = node.NextSibling)
        {
            if (node.Name == "stage")
            {
                Stage stage = new Stage();
                stage.RewardSC = HdXmlUtils.GetInt(node, "reward_sc", 0);
                stage.RewardXP = HdXmlUtils.GetInt(node, "reward_xp", 0);
                stage.Difficulty = HdXmlUtils.GetFloat(node, "difficulty", 0.1f);
                stage.Damage = HdXmlUtils.GetFloat(node, "damage", 0f);
                stage.HitPoints = HdXmlUtils.GetFloat(node, "hit_points", 100f);
                stage.AnimSpeedGain = HdXmlUtils.GetFloat(node, "anim_speed_gain", 0f);
                mStages.Add(stage);
            }
        }

        for (XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
        {
            if (node.Name == "contract_fight")
            {
                mContractFights.Add(new ContractFightData(node));
            }
        }
    }

    public XmlNode SaveData(XmlDocument xmlDoc)
    {
        XmlNode root = xmlDoc.CreateElement("contract_fight_high_scores");
        foreach (ContractFightData data in mContractFights)
        {
            XmlNode cfNode = xmlDoc.CreateElement("cf");
            HdXmlUtils.AddItem(cfNode, xmlDoc, "cf_id", data.Id);
            HdXmlUtils.AddItem(cfNode, xmlDoc, "current_stage", data.CurrentStage);
            root.AppendChild(cfNode);
        }
        return root;
    }

    public void LoadData(XmlNode root)
    {
        for (XmlNode node = root != null ? root.FirstChild : null; node != null; node = node.NextSibling)
        {
            ContractFightData data = GetData(HdXmlUtils.GetString(node, "cf_id", string.Empty));
            if (data != null)
            {
                data.CurrentStage = HdXmlUtils.GetInt(node, "current_stage", 0);
            }
        }
    }

    public void SetCurrentFightIndex(string cfId)
    {
        for (int i = 0; i < mContractFights.Count; i++)
        {
            if (mContractFights[i].Id == cfId)
            {
                mCurrentFight = i;
                break;
            }
        }
    }

    public ContractFightData GetData(string id)
    {
        for (int i = 0; i < mContractFights.Count; i++)
        {
            if (mContractFights[i].Id == id)
            {
                return mContractFights[i];
            }
        }
        return null;
    }

    public ContractFightData GetData(int index)
    {
        return index >= 0 && index < mContractFights.Count ? mContractFights[index] : null;
    }

    public List<string> PickEnemies()
    {
        mFoughtStage = CurrentFight.CurrentStage;
        return CurrentFight.PickEnemies();
    }

    /// <summary>
    /// The current contract's next stage is cleared: its reward is paid by the mission first.
    /// </summary>
    public void StageCleared()
    {
        CurrentFight.CurrentStage++;
    }

    public int CurrentStage()
    {
        return CurrentFight.CurrentStage;
    }

    public int GetRewardSC()
    {
        return FoughtStageData.RewardSC;
    }

    public int GetRewardXP()
    {
        return FoughtStageData.RewardXP;
    }

    public int GetNextStageRewardSC()
    {
        return CurrentStageData.RewardSC;
    }

    public float GetCurrentDiffcultyLevel()
    {
        return CurrentStageData.Difficulty;
    }

    public float GetCurrentDamageLevel()
    {
        return CurrentStageData.Damage;
    }

    public float GetCurrentHitPoints()
    {
        return CurrentStageData.HitPoints;
    }

    public float AnimSpeedGain()
    {
        return CurrentStageData.AnimSpeedGain;
    }

    public float CommonComboProbability()
    {
        return mCommonComboProbability;
    }

    public float UnCommonComboProbability()
    {
        return mUnCommonComboProbability;
    }

    public float RareComboProbability()
    {
        return mRareComboProbability;
    }

    public float CounterAttackComboProbability()
    {
        return mCounterAttackProbability;
    }

    private ContractFightData CurrentFight
    {
        get { return mContractFights[mCurrentFight]; }
    }

    private Stage CurrentStageData
    {
        get { return StageAt(CurrentFight.CurrentStage); }
    }

    // The stage whose enemies were last picked: the fight's reward stays its own after StageCleared moves on.
    private Stage FoughtStageData
    {
        get { return StageAt(mFoughtStage); }
    }

    // The last stage repeats once the ladder runs out.
    private Stage StageAt(int stage)
    {
        return mStages[Mathf.Min(stage, mStages.Count - 1)];
    }
}
