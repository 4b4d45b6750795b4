/*
 * Reads one enemy's identity, fight style, stamina set and stat ranges from XML, then works out
 * its combat values on demand. Health, attack and idle time are each stored as a min/max pair and
 * interpolated by this enemy's difficulty in the current battle data. For this, the enemy's id
 * must be present there whenever an interpolating property is read. Health is scaled by a global
 * setting once at construction, while attack is scaled on every read.
 */
using UnityEngine;
using System.Xml;

public class EnemyStatsData
{
    /// <summary>
    /// These initial values are replaced in the constructor, and GetFloatRange always assigns both
    /// of its out parameters.
    /// </summary>
    public string           EnemyRank       =  "Set Rank";
    public string           NameTextId;
    
    string mObjectId;
    EnemyData.eType mType;
    CombatEnums.FightStyles mFightStyle;
    EnemyStamina mStamina;
    
    float mHitPointsMin = 30f;
    float mHitPointsMax = 100f;
    float mHitPoints    = 1000f;
    
    float mAttackPowerWeakMin = 1f;
    float mAttackPowerWeakMax = 1f;
    
    float mAttackPowerStrongMin = 1f;
    float mAttackPowerStrongMax = 1f;
    
    float mIdleStateTimeMin;
    float mIdleStateTimeMax = 1f;
    
    public EnemyStatsData(XmlNode root)
    {
        mObjectId = HdXmlUtils.GetString(root, "id", string.Empty);

        string type = HdXmlUtils.GetString(root, "type", "Minion");
        HdUtils.stringToEnum<EnemyData.eType>(type, out mType);

        string fightStyle = HdXmlUtils.GetString(root, "fight_style_data", "WeaponAndShield");
        HdUtils.stringToEnum<CombatEnums.FightStyles>(fightStyle, out mFightStyle);

        // The XmlNode indexer yields null when stats_data is absent.
        XmlNode statsNode = root["stats_data"];
        
        // Stats
        HdXmlUtils.GetFloatRange(statsNode, "hit_points", out mHitPointsMin, out mHitPointsMax);
        // Health is scaled once, on both bounds, and only when the GlobalHealthEnemy setting
        // exists; for example, 30..100 with a setting of 2 becomes 60..200.
        if(Main.Instance.Settings.GetFloat("GlobalHealthEnemy") != null)
        {
            mHitPointsMin = mHitPointsMin * Main.Instance.Settings.GetFloat("GlobalHealthEnemy").Value;
            mHitPointsMax = mHitPointsMax * Main.Instance.Settings.GetFloat("GlobalHealthEnemy").Value;
        }
        HdXmlUtils.GetFloatRange(statsNode, "attack_power_weak", out mAttackPowerWeakMin, out mAttackPowerWeakMax);
        HdXmlUtils.GetFloatRange(statsNode, "attack_power_strong", out mAttackPowerStrongMin, out mAttackPowerStrongMax);

        // Text
        EnemyRank = HdXmlUtils.GetString(statsNode, "enemy_rank", string.Empty);
        NameTextId = HdXmlUtils.GetString(statsNode, "name_text_id", string.Empty);
        
        // Stamina Set
        string staminaSetString = HdXmlUtils.GetString(statsNode, "stamina_set", string.Empty);
        // A missing stamina set only logs an error; the lookup still runs with the empty name.
        if(string.IsNullOrEmpty(staminaSetString))
            Debug.LogError("No Stamina Set defnined");

        mStamina = HdEnemyDataManager.Instance.StaminaStatSets.GetStaminaSet(staminaSetString);

        HdXmlUtils.GetFloatRange(statsNode, "idle_state_time", out mIdleStateTimeMin, out mIdleStateTimeMax);
    }
    
    /// <summary>
    /// Fighting pits and contract fights take health from their event managers, bypassing the XML
    /// range and global scaling. Other missions interpolate the scaled range, so 60..200 at
    /// difficulty 0.5 gives 130.
    /// </summary>
    public float HitPoints
    {
        get 
        {
            if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
                return HdFightingPitEventDataManager.Instance.GetCurrentFightingPit().GetHealthPoint();
            else if(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsContractFight)
                return HdContractFightEventDataManager.Instance.GetCurrentHitPoints();
            else
            {
                BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
                EnemyDetail lEnemyDetails = lBattleData.GetEnemyDetailsById(mObjectId);

                return Mathf.Lerp(mHitPointsMin, mHitPointsMax, lEnemyDetails.DifficultyLevel);
            }
        }
    }

    /// <summary>
    /// There is no mission-type branch here. The interpolated value is multiplied by
    /// GlobalAttackEnemy on every read, so 2..4 at difficulty 0.5 gives 3, and with a setting of
    /// 1.5 the result is 4.5.
    /// </summary>
    public float AttackPowerWeak
    {
        get
        {
            BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
            EnemyDetail lEnemyDetails = lBattleData.GetEnemyDetailsById(mObjectId);
            float lAttack = Mathf.Lerp(mAttackPowerWeakMin, mAttackPowerWeakMax, lEnemyDetails.DifficultyLevel);
            if(Main.Instance.Settings.GetFloat("GlobalAttackEnemy") != null)
                lAttack = lAttack * Main.Instance.Settings.GetFloat("GlobalAttackEnemy").Value;

            return lAttack;
        }
    }

    public float AttackPowerStrong
    {
        get
        {
            BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
            EnemyDetail lEnemyDetails = lBattleData.GetEnemyDetailsById(mObjectId);
            float lAttack = Mathf.Lerp(mAttackPowerStrongMin, mAttackPowerStrongMax, lEnemyDetails.DifficultyLevel);
            if(Main.Instance.Settings.GetFloat("GlobalAttackEnemy") != null)
                lAttack = lAttack * Main.Instance.Settings.GetFloat("GlobalAttackEnemy").Value;
            return lAttack;
        }
    }

    /// <summary>
    /// Idle time is interpolated by difficulty with no global scaling applied.
    /// </summary>
    public float IdleTime
    {
        get
        {
            BattleData lBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
            EnemyDetail lEnemyDetails = lBattleData.GetEnemyDetailsById(mObjectId);

            return Mathf.Lerp(mIdleStateTimeMin, mIdleStateTimeMax, lEnemyDetails.DifficultyLevel);
        }
    }
    
    public EnemyData.eType EnemyType
    {
        get
        {
            return mType;
        }
    }

    public CombatEnums.FightStyles EnemyFightStyle 
    {
        get    
        {
            return mFightStyle;
        }
    }
    
    public EnemyStamina StaminaData 
    { 
        get 
        {
            return mStamina;
        }
    }

    public string Id 
    { 
        get 
        {
            return mObjectId;
        }
    }

}
