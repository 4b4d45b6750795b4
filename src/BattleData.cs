/*
 * Holds one battle's definition and exposes it read-only; the definition is either parsed from a
 * battle XML node or built in code with defaults. For FightingPit and ContractFight missions, both
 * constructors take the scene and the enemy list from the matching event data manager rather than
 * from XML. Name, Description and LocationId are not stored; each access reads them from the
 * shared MissionLocationAndGroupData using the 1-based group number. Runtime battles query this
 * class for custom event scripts, cut scenes and rule values, and the fighting pit and contract
 * fight flows refill its enemy list between fights.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class BattleData
{
    /// <summary>
    /// The reward parsed from XML; the Reward property replaces it for contract fights.
    /// </summary>
    private HdReward mReward;
    /// <summary>
    /// Stays null unless the battle XML has a consolation_reward node.
    /// </summary>
    private HdReward mConsolationRewards;

    /// <summary>
    ///  This defines the type of fight -- battle or tutorial.
    /// </summary>
    private FightType mType;

    private string mFightingPitId;

    /// <summary>
    /// This contains information about what we need to do to
    /// win/succeed in this battle.
    /// </summary>
    private List<Rule> mConstraintData = new List<Rule>();

    /// <summary>
    /// Shared with every battle of the same mission; group and location lookups index into it with
    /// mGroupNumber - 1.
    /// </summary>
    private MissionLocationAndGroupData mGroupAndLocationData;

    /// <summary>
    /// Defines where the battle will take place.
    /// </summary>
    private string mSceneName;

    /// <summary>
    /// 1-based: group 2 reads entry 1 of the group and location lists.
    /// </summary>
    private int mGroupNumber;
    private int mAttackBreakAvoidCount;
    private float mTotalMissionTime;
    private bool mShowDeflectHelper;

    /// <summary>
    /// Holds the attack_break_id value for most missions, or the last player_combos child's text
    /// for fighting pit and contract fight missions.
    /// </summary>
    private string mPlayerComboList;

    /// <summary>
    /// This contains the list of enemies that will participate in the fight.
    /// </summary>
    private List<EnemyDetail> mEnemyDetails = new List<EnemyDetail>();

    /// <summary>
    /// This contains the list of cut scene that will be run during the
    /// preparation phase.
    /// </summary>
    private List<CutSceneData> mCutSceneData;

    /// <summary>
    /// This contains the list of custom events that will be run at specific
    /// points during the battle.  This exposes some scripts.
    /// </summary>
    private Dictionary<eCustomEvent, List<string>> mCustomEventDict;
    private int mEnemyComboSteakCount;
    private float mEnemyComboDamageMultiplierInc;
    private int mLabourIndex;
    private eMissionType mMissionType;
    /// <summary>
    /// Taken from battle_no, default 1; when this battle unlocks the fighting pit, MissionData
    /// stores this number rather than the list index.
    /// </summary>
    private int mBattleNumber;
    private string mContractFightId;
    private bool mUnlockFightingPit;

    /// <summary>
    /// Reads the battle node's children; each missing value falls back to the default passed to
    /// HdXmlUtils, so an empty node still yields a Battle-type fight numbered 1 in group 1.
    /// </summary>
    public BattleData(XmlNode node, eMissionType missionType, int labourIndex, MissionLocationAndGroupData missionLocationAndGroupdata)
    {
        mLabourIndex = labourIndex;
        mMissionType = missionType;

        string type = HdXmlUtils.GetString(node, "battle_type", "Battle");
        HdUtils.stringToEnum<FightType>(type, out mType);

        mBattleNumber = HdXmlUtils.GetInt(node, "battle_no", 1);

        mGroupAndLocationData = missionLocationAndGroupdata;

        // group_no 0 and group_no 1 both end up as 1 after the next step, so both select the first
        // group entry.
        mGroupNumber = HdXmlUtils.GetInt(node, "group_no", 1);

        // 0 - 1 conversion.
        mGroupNumber = mGroupNumber == 0 ? 1 : mGroupNumber;
        mGroupNumber = mGroupNumber == mGroupAndLocationData.AllGroupData.Count ? mGroupAndLocationData.AllGroupData.Count : mGroupNumber;

        // The XML scene is only a starting value; for fighting pit and contract fight missions it
        // is overwritten below when the event data is found.
        mSceneName = HdXmlUtils.GetString(node, "scene", string.Empty);
        SceneData sceneData = Singleton<HdSceneDataManager>.Instance.GetDataById(mSceneName);
        
        // Each direct child of rules becomes one Rule, kept in document order; GetRecommendedValue
        // and GetParentRule index this list.
        if (node["rules"] != null)
        {
            for (XmlNode subNode = node["rules"].FirstChild; subNode != null; subNode = subNode.NextSibling)
            {
                Rule rule = new Rule(subNode);
                mConstraintData.Add(rule);
            }
        }

        // Regular missions read the combo list from a single value, while fighting pit and
        // contract fight battles read a player_combos block.
        if (missionType != eMissionType.FightingPit && missionType != eMissionType.ContractFight)
        {
            mPlayerComboList = HdXmlUtils.GetString(node, "attack_break_id", string.Empty);
        }
        else
        {
            XmlNode node3 = node["player_combos"];
            if (node3 != null)
            {
                // Each child overwrites the previous value, so only the last child's inner XML is
                // kept; with no children mPlayerComboList stays null.
                for (XmlNode node4 = node3.FirstChild; node4 != null; node4 = node4.NextSibling)
                {
                    mPlayerComboList = node4.InnerXml;
                }
            }
        }

        mReward = new HdReward(node["rewards"]);

        mConsolationRewards = null;
        if (node["consolation_reward"] != null)
        {
            mConsolationRewards = new HdReward(node["consolation_reward"]);
        }

        mFightingPitId = HdXmlUtils.GetString(node, "pit_id", string.Empty);
        mContractFightId = HdXmlUtils.GetString(node, "cf_id", string.Empty);

        // The defaults when a value is absent are 3, 60 and true. The enemy combo block below
        // defaults to a streak count of 1 and an increment of 0.5, whether the whole block or just
        // one value is missing.
        mAttackBreakAvoidCount = HdXmlUtils.GetInt(node, "attack_break_avoid_count", 3);
        mTotalMissionTime = HdXmlUtils.GetFloat(node, "total_mission_time", 60f);
        mShowDeflectHelper = HdXmlUtils.GetBool(node, "show_deflect_helper", true);

        XmlNode enemyComboNode = node["enemy_combo_data"];
        if (enemyComboNode != null)
        {
            mEnemyComboSteakCount = HdXmlUtils.GetInt(enemyComboNode, "combo_streak_count", 1);
            mEnemyComboDamageMultiplierInc = HdXmlUtils.GetFloat(enemyComboNode, "combo_damage_multiplier_inc", 0.5f);
        }
        else
        {
            mEnemyComboSteakCount = 1;
            mEnemyComboDamageMultiplierInc = 0.5f;
        }

        // Both this lookup and the enemy block below use mFightingPitId and mContractFightId, so
        // pit_id and cf_id must be parsed before this point.
        if (missionType == eMissionType.FightingPit)
        {
            FightingPitData fightingPitData = Singleton<HdFightingPitEventDataManager>.Instance.GetData(mFightingPitId);
            if (fightingPitData != null)
            {
                mSceneName = fightingPitData.SceneDataId;
            }
        }
        else if (missionType == eMissionType.ContractFight)
        {
            ContractFightData contractFightData = Singleton<HdContractFightEventDataManager>.Instance.GetData(mContractFightId);
            if (contractFightData != null)
            {
                mSceneName = contractFightData.SceneData;
            }
        }

        // For event missions the enemies come from PickEnemies on the event data, each wrapped in
        // an EnemyDetail that carries only its id. If the event data is not found, the list stays
        // empty and the enemies XML is not read.
        if (missionType == eMissionType.FightingPit)
        {
            FightingPitData fightingPitData = Singleton<HdFightingPitEventDataManager>.Instance.GetData(mFightingPitId);

            if (fightingPitData != null)
            {
                List<string> enemyDataList = fightingPitData.PickEnemies();
                mEnemyDetails.Clear();

                foreach (string enemyId in enemyDataList)
                {
                    EnemyDetail enemy = new EnemyDetail();
                    enemy.EnemyDataId = enemyId;
                    mEnemyDetails.Add(enemy);
                }
            }
        }
        else if (missionType == eMissionType.ContractFight)
        {
            ContractFightData contractFightData = Singleton<HdContractFightEventDataManager>.Instance.GetData(mContractFightId);

            if (contractFightData != null)
            {
                List<string> enemyDataList = contractFightData.PickEnemies();
                mEnemyDetails.Clear();

                foreach (string enemyId in enemyDataList)
                {
                    EnemyDetail enemy = new EnemyDetail();
                    enemy.EnemyDataId = enemyId;
                    mEnemyDetails.Add(enemy);
                }
            }
        }
        else
        {
            // Only children named enemy are used; without an enemies node the list stays empty.
            XmlNode node5 = node["enemies"];
            if (node5 != null)
            {
                mEnemyDetails.Clear();
                for (XmlNode node6 = node5.FirstChild; node6 != null; node6 = node6.NextSibling)
                {
                    if (node6.Name == "enemy")
                    {
                        mEnemyDetails.Add(new EnemyDetail(node6));
                    }
                }
            }
        }

        // Only the value 1 sets the flag; 0, 2 or a missing value leave it false.
        int unlockFightingPit = HdXmlUtils.GetInt(node, "unlock_FP", 0);
        mUnlockFightingPit = (unlockFightingPit == 1) ? true : false;

        // Without a cut_scenes node the list stays null, which GetCutSceneByType treats as having
        // no cut scenes.
        XmlNode cutSceneNode = node["cut_scenes"];
        if (cutSceneNode != null)
        {
            mCutSceneData = new List<CutSceneData>();
            for (XmlNode subNode = cutSceneNode.FirstChild; subNode != null; subNode = subNode.NextSibling)
            {
                if (subNode.Name == "cut_scene")
                {
                    mCutSceneData.Add(new CutSceneData(subNode));
                }
            }
        }

        // Builds the trigger-to-scripts map that GetEvents reads. An entry with no type falls back
        // to the Invalid name, and an entry without a list child is skipped. Two entries with the
        // same type make Dictionary.Add throw. Each script is the inner XML of one event child, so
        // two event children give a two-element list.
        XmlNode customEventNode = node["custom_events"];
        if (customEventNode != null)
        {
            mCustomEventDict = new Dictionary<eCustomEvent, List<string>>();
            for (XmlNode subNode = customEventNode.FirstChild; subNode != null; subNode = subNode.NextSibling)
            {
                if (subNode.Name != "custom_event")
                    continue;

                string type_val = HdXmlUtils.GetString(subNode, "type", eCustomEvent.Invalid.ToString());
                eCustomEvent type_enum_val = HdUtils.stringToEnum<eCustomEvent>(type_val);
                XmlNode list_node = subNode["list"];
                
                if (list_node == null)
                    continue;

                List<string> event_list = new List<string>();
                for (XmlNode event_node = list_node.FirstChild; event_node != null; event_node = event_node.NextSibling)
                {
                    if (event_node.Name != "event")
                        continue;

                    string event_val = event_node.InnerXml;
                    event_list.Add(event_val);
                }

                mCustomEventDict.Add(type_enum_val, event_list);
            }
        }
    }

    /// <summary>
    /// Constructor for missions whose battle data is not loaded from XML but built in code.
    /// $LabourIndex, $MissionType, and $MissionLocationAndGroupdata are passed through the constructor;
    /// the remaining values are defaults or come from the first group.
    /// </summary>
    public BattleData(eMissionType missionType, int labourIndex, MissionLocationAndGroupData missionLocationAndGroupdata)
    {
        mLabourIndex = labourIndex;
        mMissionType = missionType;

        mType = FightType.Battle;
        mBattleNumber = 1;

        mGroupAndLocationData = missionLocationAndGroupdata;
        mGroupNumber = 1;
        // The combo list, deflect helper flag, pit id and contract fight id all come from the
        // first group entry, so AllGroupData must not be empty.
        mPlayerComboList = mGroupAndLocationData.AllGroupData[mGroupNumber - 1].PlayerComboList;
        mShowDeflectHelper = mGroupAndLocationData.AllGroupData[mGroupNumber - 1].ShowDeflectHelper;

        // A reward of zeros and empty strings; contract fights still get their reward through the
        // Reward property.
        mReward = new HdReward(0, 0, string.Empty, string.Empty, 0);
        mConsolationRewards = null;        
        mFightingPitId = mGroupAndLocationData.AllGroupData[mGroupNumber - 1].PitID;
        mContractFightId = mGroupAndLocationData.AllGroupData[mGroupNumber - 1].CFID;

        mAttackBreakAvoidCount = 3;
        mTotalMissionTime = 60f;
        mEnemyComboSteakCount = 1;
        mEnemyComboDamageMultiplierInc = 0.5f;

        // Same scene lookup as the XML constructor; for other mission types mSceneName is left
        // null.
        if (missionType == eMissionType.FightingPit)
        {
            FightingPitData fightingPitData = Singleton<HdFightingPitEventDataManager>.Instance.GetData(mFightingPitId);
            if (fightingPitData != null)
            {
                mSceneName = fightingPitData.SceneDataId;
            }
        }
        else if (missionType == eMissionType.ContractFight)
        {
            ContractFightData contractFightData = Singleton<HdContractFightEventDataManager>.Instance.GetData(mContractFightId);
            if (contractFightData != null)
            {
                mSceneName = contractFightData.SceneData;
            }
        }

        // Enemies are filled only for fighting pit and contract fight missions; for other types,
        // or when the event data is not found, the list stays empty.
        if (missionType == eMissionType.FightingPit)
        {
            FightingPitData fightingPitData = Singleton<HdFightingPitEventDataManager>.Instance.GetData(mFightingPitId);

            if (fightingPitData != null)
            {
                List<string> enemyDataList = fightingPitData.PickEnemies();
                mEnemyDetails.Clear();

                foreach (string enemyId in enemyDataList)
                {
                    EnemyDetail enemy = new EnemyDetail();
                    enemy.EnemyDataId = enemyId;
                    mEnemyDetails.Add(enemy);
                }
            }
        }
        else if (missionType == eMissionType.ContractFight)
        {
            ContractFightData contractFightData = Singleton<HdContractFightEventDataManager>.Instance.GetData(mContractFightId);

            if (contractFightData != null)
            {
                List<string> enemyDataList = contractFightData.PickEnemies();
                mEnemyDetails.Clear();

                foreach (string enemyId in enemyDataList)
                {
                    EnemyDetail enemy = new EnemyDetail();
                    enemy.EnemyDataId = enemyId;
                    mEnemyDetails.Add(enemy);
                }
            }
        }

        // With no rules, cut scenes or custom events, GetEvents and GetCutSceneByType return null
        // and GetRecommendedValue returns 0.
        mUnlockFightingPit = false;

        mCutSceneData = null;

        mCustomEventDict = null;
    }

    /// <summary>
    /// MemberwiseClone copies field references only, so the copy shares mEnemyDetails,
    /// mConstraintData and the cut scene and event collections with this object.
    /// ProgressToNextGroup or PickEnemiesForContractFight on either one changes the enemy list seen
    /// by both.
    /// </summary>
    public BattleData MakeShallowCopy()
    {
        return (BattleData)this.MemberwiseClone();
    }

    /// <summary>
    /// Replaces the enemies with a new pick from the fighting pit manager's current pit, not from
    /// the pit named by PitId.
    /// </summary>
    public void ProgressToNextGroup()
    {
        mEnemyDetails.Clear();
        List<string> enemyDataList = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().PickEnemies();
        foreach (string enemyId in enemyDataList)
        {
            EnemyDetail enemy = new EnemyDetail();
            enemy.EnemyDataId = enemyId;
            mEnemyDetails.Add(enemy);
        }
    }

    /// <summary>
    /// Replaces the enemies with ids picked by the contract fight manager itself, independent of
    /// ContractFightId.
    /// </summary>
    public void PickEnemiesForContractFight()
    {
        mEnemyDetails.Clear();
        List<string> enemyDataList = Singleton<HdContractFightEventDataManager>.Instance.PickEnemies();
        
        foreach (string enemyId in enemyDataList)
        {
            EnemyDetail enemy = new EnemyDetail();
            enemy.EnemyDataId = enemyId;
            mEnemyDetails.Add(enemy);
        }
    }

    /// <summary>
    /// Resolves each EnemyDetail id through HdEnemyDataManager, one entry per detail and in the
    /// same order; details a, b, a give three entries.
    /// </summary>
    public List<HdEnemyDataManager.Entry> CreateEnemyDataList()
    {
        List<HdEnemyDataManager.Entry> enemyDataEntryList = new List<HdEnemyDataManager.Entry>();

        foreach (EnemyDetail detail in mEnemyDetails)
        {
            HdEnemyDataManager.Entry enemyData = Singleton<HdEnemyDataManager>.Instance.GetEntry(detail.EnemyDataId);
            enemyDataEntryList.Add(enemyData);
        }

        return enemyDataEntryList;
    }

    /// <summary>
    /// Returns the first detail whose EnemyDataId equals id, or null; when ids are duplicated,
    /// later details are never returned.
    /// </summary>
    public EnemyDetail GetEnemyDetailsById(string id)
    {
        foreach (EnemyDetail detail in mEnemyDetails)
        {
            if (detail.EnemyDataId == id)
            {
                return detail;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when no custom_events block was parsed or the trigger has no entry, so callers
    /// such as Battle.RunCustomEvent must check for null.
    /// </summary>
    public List<string> GetEvents(eCustomEvent eventType)
    {
        if (mCustomEventDict == null)
            return null;

        List<string> event_list;
        if (!mCustomEventDict.TryGetValue(eventType, out event_list))
            return null;

        return event_list;
    }

    /// <summary>
    /// Returns the first cut scene of the given type in XML order, or null.
    /// </summary>
    public CutSceneData GetCutSceneByType(CutSceneData.CutSceneType cutSceneType)
    {
        if (mCutSceneData == null)
            return null;

        CutSceneData cutScene = null;

        foreach (CutSceneData data in mCutSceneData)
        {
            if (data.SceneType == cutSceneType)
            {
                cutScene = data;
                break;
            }
        }

        return cutScene;
    }

    /// <summary>
    /// Searches each top-level rule's Hero sub-rule for one whose TargetData equals heroName. It
    /// returns that sub-rule, not the top-level rule, or null when none match.
    /// </summary>
    public Rule GetParentRule(string heroName)
    {
        Rule parentRule = null;
        for (int i = 0; i < mConstraintData.Count; i++)
        {
            parentRule = mConstraintData[i].GetRule(RuleProperty.Hero);
            if (parentRule != null && parentRule.TargetData == heroName)
            {
                return parentRule;
            }
            parentRule = null;
        }

        return parentRule;
    }

    /// <summary>
    /// Reads the sub-rule for property under the rule at position index and parses its TargetData
    /// as an invariant-culture float, so "1.5" gives 1.5 on any locale. An index past the end, a
    /// missing sub-rule or unparsable text all give 0, since TryParse leaves 0 on failure.
    /// </summary>
    public float GetRecommendedValue(RuleProperty property, int index = 0)
    {
        if (mConstraintData == null || index >= mConstraintData.Count)
        {
            return 0;
        }

        float value = 0f;
        Rule rule = mConstraintData[index].GetRule(property);

        if (rule != null)
        {
            float.TryParse(rule.TargetData, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        return value;
    }

    #region Properties 

    /// <summary>
    /// Contract fights ignore the parsed reward and build a new one on every read from the
    /// manager's GetRewardSC and GetRewardXP values; all other missions return the stored reward.
    /// </summary>
    public HdReward Reward
    {
        get 
        {
            if (mMissionType == eMissionType.ContractFight)
            {
                int sc = Singleton<HdContractFightEventDataManager>.Instance.GetRewardSC();
                int xp = Singleton<HdContractFightEventDataManager>.Instance.GetRewardXP();
                HdReward reward = new HdReward(0, sc, null, null, xp);
                return reward;
            }

            return mReward;
        }
    }

    public HdReward ConsolationReward
    {
        get
        {
            return mConsolationRewards;
        }
    }

    public FightType FightType
    {
        get
        {
            return mType;
        }
    }

    public string PitId
    {
        get
        {
            return mFightingPitId;
        }
    }

    public string ContractFightId
    {
        get
        {
            return mContractFightId;
        }
    }

    public List<Rule> ConstraintData
    {
        get
        {
            return mConstraintData;
        }
    }

    /// <summary>
    /// Read live from the shared group data with mGroupNumber - 1, so group 3 reads group entry 2.
    /// </summary>
    public string Name
    {
        get
        {
            return mGroupAndLocationData.GetGroupData(mGroupNumber - 1).Name;  
        }
    }

    /// <summary>
    /// Uses the same index into the location list, so location entries line up with group entries.
    /// </summary>
    public string LocationId
    {
        get
        {
            return mGroupAndLocationData.GetLocationData(mGroupNumber - 1).LocationId;
        }
    }

    public string Description
    {
        get
        {
            return mGroupAndLocationData.GetGroupData(mGroupNumber - 1).Description;
        }
    }

    public int AttackBreakAvoidCount
    {
        get
        {
            return mAttackBreakAvoidCount;
        }
    }

    public float TotalMissionTime
    {
        get
        {
            return mTotalMissionTime;
        }
    }

    public bool ShowDeflectHelper
    {
        get
        {
            return mShowDeflectHelper;
        }
    }

    public int EnemyComboSteakCount
    {
        get
        {
            return mEnemyComboSteakCount;
        }
    }

    public float EnemyComboDamageMultiplierInc
    {
        get
        {
            return mEnemyComboDamageMultiplierInc;
        }
    }

    /// <summary>
    /// The live list, not a copy; the pick methods clear and refill it.
    /// </summary>
    public List<EnemyDetail> EnemyDetails
    {
        get
        {
            return mEnemyDetails;
        }
    }

    public string PlayerComboList
    {
        get
        {
            return mPlayerComboList;
        }
    }

    /// <summary>
    /// Looked up by name on every access, so changing SceneName changes the result.
    /// </summary>
    public SceneData SceneData
    {
        get
        {
            return Singleton<HdSceneDataManager>.Instance.GetDataById(mSceneName);
        }
    }

    public string SceneName
    {
        get
        {
            return mSceneName;
        }
        set
        {
            mSceneName = value;
        }
    }

    public int GroupNumber
    {
        get
        {
            return mGroupNumber;
        }
    }

    public int LabourIndex
    {
        get
        {
            return mLabourIndex;
        }
    }

    public int BattleNumber
    {
        get
        {
            return mBattleNumber;
        }
    }

    public bool UnlockFightingPit
    {
        get
        {
            return mUnlockFightingPit;
        }
    }
    #endregion
}
