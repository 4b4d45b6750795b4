/*
 * Builds one stage of enemy combat behaviour: three combo-tier probabilities, a counter-attack
 * probability, a checkpoint combo and the combo lists an enemy can attack or counter with. The
 * constructor branches on the selected mission's type. Fighting pits and contract fights take
 * their probabilities from their event managers. Other missions depend on whether the tutorial is
 * finished: afterwards, probabilities come from a shared probability manager keyed by mission type
 * and difficulty; before, they are read from this node's min/max ranges and interpolated by
 * difficulty. Combos are resolved against the attack style in every branch.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class EnemyStageData
{
    /// <summary>
    /// Range bounds are filled only in the branch for an unfinished tutorial and serve as
    /// intermediates for interpolation; they stay zero in every other branch.
    /// </summary>
    float mCommonComboProbabMin;
    float mCommonComboProbabMax;

    float mUncommonComboProbabMin;
    float mUncommonComboProbabMax;

    float mRareComboProbabMin;
    float mRareComboProbabMax;

    float mCounterComboProbabMin;
    float mCounterComboProbabMax;
    
    /// <summary>
    /// Starting values that every constructor branch overwrites, all four in each case.
    /// </summary>
    public float CommonComboProbability = 0.6f;
    public float UncommonComboProbability = 0.3f;
    public float RareComboProbability = 0.1f;
    public float CounterAttackProbability = 0.5f;

    public EnemyComboData CheckpointAnimation;
    public List<EnemyComboData> StageCombos;
    public List<EnemyComboData> StageCounterAttack;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="node">Node which should be converted into an instance of this class</param>
    /// <param name="attackStyle">Id of the used attack style</param>
    /// <param name="assetPath">The device-dependent asset path</param>
    public EnemyStageData(XmlNode node, string attackStyle, string assetPath, string enemyId)
    {
        // Both lookups need a current labour with a selected mission. The battle data is fetched
        // up front, but only the generic branch uses it, to find this enemy's difficulty.
        BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
        eMissionType lMissionType = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType;

        if (lMissionType == eMissionType.FightingPit)
        {
            CommonComboProbability = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().CommonComboProbability;
            UncommonComboProbability = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().UnCommonComboProbability;
            RareComboProbability = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().RareComboProbability;
            CounterAttackProbability = HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().CounterAttackProbability;

            string checkpointAnimation = HdXmlUtils.GetString(node, "check_point_animation", string.Empty);
            CheckpointAnimation = HdEnemyDataManager.Instance.GetComboDataById(attackStyle, checkpointAnimation);

            StageCombos = new List<EnemyComboData>();
            // StageCombos ends up as the list the manager returns for the attack style, not the
            // one just created, and the node's stage_combos element is not read here.
            StageCombos = HdEnemyDataManager.Instance.GetAttackComboDataListByFightStyle(attackStyle);

            StageCounterAttack = new List<EnemyComboData>();
            StageCounterAttack = HdEnemyDataManager.Instance.GetCounterAttackDataListByFightStyle(attackStyle);
        }
        else if (lMissionType == eMissionType.ContractFight)
        {
            CommonComboProbability = HdContractFightEventDataManager.Instance.CommonComboProbability();
            UncommonComboProbability = HdContractFightEventDataManager.Instance.UnCommonComboProbability();
            RareComboProbability = HdContractFightEventDataManager.Instance.RareComboProbability();
            CounterAttackProbability = HdContractFightEventDataManager.Instance.CounterAttackComboProbability();

            string lCheckpointAnimation = HdXmlUtils.GetString(node, "check_point_animation", string.Empty);
            CheckpointAnimation = HdEnemyDataManager.Instance.GetComboDataById (attackStyle, lCheckpointAnimation);

            StageCombos = new List<EnemyComboData>();
            StageCombos = HdEnemyDataManager.Instance.GetAttackComboDataListByFightStyle(attackStyle);

            StageCounterAttack = new List<EnemyComboData>();
            StageCounterAttack = HdEnemyDataManager.Instance.GetCounterAttackDataListByFightStyle(attackStyle);
        }
        else
        {
            // This difficulty is the interpolation factor for everything in this branch, so
            // enemyId must exist in the current battle data.
            float lDifficultyLevel = lBattleData.GetEnemyDetailsById(enemyId).DifficultyLevel;

            if (Singleton<TutorialManager>.Instance.IsCompleted == true)
            {
                CommonComboProbability = HdEnemyAttackComboProbabilityManager.Instance.GetAttackProbability(lMissionType, EnemyAttackComboProbability.eType.Common, lDifficultyLevel);
                UncommonComboProbability = HdEnemyAttackComboProbabilityManager.Instance.GetAttackProbability(lMissionType, EnemyAttackComboProbability.eType.UnCommon, lDifficultyLevel);
                RareComboProbability = HdEnemyAttackComboProbabilityManager.Instance.GetAttackProbability(lMissionType, EnemyAttackComboProbability.eType.Rare, lDifficultyLevel);
                // The counter-attack chance is the difficulty value itself, so difficulty 0.7
                // gives 0.7.
                CounterAttackProbability = lDifficultyLevel;

                string lCheckpointAnimation = HdXmlUtils.GetString(node, "check_point_animation", string.Empty);
                CheckpointAnimation = HdEnemyDataManager.Instance.GetComboDataById(attackStyle, lCheckpointAnimation);

                StageCombos = new List<EnemyComboData>();
                StageCombos = HdEnemyDataManager.Instance.GetAttackComboDataListByFightStyle(attackStyle);

                StageCounterAttack = new List<EnemyComboData>();
                StageCounterAttack = HdEnemyDataManager.Instance.GetCounterAttackDataListByFightStyle(attackStyle);
            }
            else
            {
                // Mathf.Lerp clamps its factor to 0..1, so a range of 0.4..0.8 at difficulty 0.25
                // gives 0.4 + 0.25 × 0.4 = 0.5, and difficulty 1.5 gives 0.8.
                HdXmlUtils.GetFloatRange(node, "common_combo_probability", out mCommonComboProbabMin, out mCommonComboProbabMax);
                CommonComboProbability = Mathf.Lerp(mCommonComboProbabMin, mCommonComboProbabMax, lDifficultyLevel);

                HdXmlUtils.GetFloatRange(node, "uncommon_combo_probability", out mUncommonComboProbabMin, out mUncommonComboProbabMax);
                UncommonComboProbability = Mathf.Lerp(mUncommonComboProbabMin, mUncommonComboProbabMax, lDifficultyLevel);

                HdXmlUtils.GetFloatRange(node, "rare_combo_probability", out mRareComboProbabMin, out mRareComboProbabMax);
                RareComboProbability = Mathf.Lerp(mRareComboProbabMin, mRareComboProbabMax, lDifficultyLevel);

                HdXmlUtils.GetFloatRange(node, "counter_attack_probability", out mCounterComboProbabMin, out mCounterComboProbabMax);
                CounterAttackProbability = Mathf.Lerp(mCounterComboProbabMin, mCounterComboProbabMax, lDifficultyLevel);


                string checkpointAnimation = HdXmlUtils.GetString(node, "check_point_animation", string.Empty);
                CheckpointAnimation = HdEnemyDataManager.Instance.GetComboDataById(attackStyle, checkpointAnimation);

                // Only this branch lists combos explicitly. The inner XML of each child is a combo
                // id resolved for the attack style, and order and duplicates are kept. A missing
                // element leaves an empty list rather than null.
                XmlNode stageCombos = node["stage_combos"];
                StageCombos = new List<EnemyComboData>();
                if (stageCombos != null)
                {
                    for (XmlNode comboNode = stageCombos.FirstChild; comboNode != null; comboNode = comboNode.NextSibling)
                    {
                        string comboInText = comboNode.InnerXml;
                        EnemyComboData combo = HdEnemyDataManager.Instance.GetComboDataById(attackStyle, comboInText);
                        StageCombos.Add(combo);
                    }
                }

                // Counter attacks are resolved the same way from stage_counter_attack children.
                XmlNode stageCounterCombos = node["stage_counter_attack"];
                StageCounterAttack = new List<EnemyComboData>();
                if (stageCounterCombos != null)
                {
                    for (XmlNode comboNode = stageCounterCombos.FirstChild; comboNode != null; comboNode = comboNode.NextSibling)
                    {
                        string comboInText = comboNode.InnerXml;
                        EnemyComboData combo = HdEnemyDataManager.Instance.GetComboDataById(attackStyle, comboInText);
                        StageCounterAttack.Add(combo);
                    }
                }
            }
        }
    }
}
