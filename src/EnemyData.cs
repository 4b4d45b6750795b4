/*
 * Builds one enemy's definition from an XML node and from data loaded elsewhere. The EnemyData
 * constructor takes stats by object id from HdEnemyDataManager and fight-style data from the
 * current game mode. It then builds the nested visual, cinematic, stage-variation and
 * tag-condition objects from child nodes. Stats have to be found first, because the fight style
 * and the enemy type are copied from them. Stage variations resolve their attacks under the
 * fight-style data's AttackDataType and set their idle time from the current battle's difficulty,
 * and SoundFxBank loads lists of audio clips by resource path.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnemyData
{
	public enum eType
	{
		Minion,
		Boss,
		Count
	}
	
	public class SoundFxBank
	{
		public List<AudioClip>  _introClipList;
		public List<AudioClip>  _preVictoryList;
		public List<AudioClip>  mFightBeginList;
		
		/// <summary>
		/// With a null node all three lists stay empty. With a node, each of intro_clips,
		/// previctory_clips and fight_begin_clip must exist, since a missing one makes FirstChild
		/// throw. Each child's inner XML is a resource path, and a loaded object that is not an
		/// AudioClip is added as null through the as cast.
		/// </summary>
		public SoundFxBank(XmlNode node)
		{
			// intro
			_introClipList = new List<AudioClip>();
		
			if (node != null)
			{
				XmlNode introNode = node["intro_clips"];
		
				for (XmlNode introClipNode = introNode.FirstChild; introClipNode != null; introClipNode = introClipNode.NextSibling)
				{
					_introClipList.Add(HdResources.Load(introClipNode.InnerXml) as AudioClip);
				}
			}
	
			// pre-vict
			_preVictoryList = new List<AudioClip>();
		
			if (node != null)
			{
				XmlNode introNode = node["previctory_clips"];
			
				for (XmlNode introClipNode = introNode.FirstChild; introClipNode != null; introClipNode = introClipNode.NextSibling)
				{
					_preVictoryList.Add(HdResources.Load(introClipNode.InnerXml) as AudioClip);
				}
			}
			
			// fight begin
			mFightBeginList = new List<AudioClip>();
		
			if (node != null)
			{
				XmlNode fightBeginNode = node["fight_begin_clip"];
				
				for (XmlNode fightBeginClipNode = fightBeginNode.FirstChild; fightBeginClipNode != null; fightBeginClipNode = fightBeginClipNode.NextSibling)
				{
					mFightBeginList.Add(HdResources.Load(fightBeginClipNode.InnerXml) as AudioClip);
				}
			}
		}
		
		
		public List<AudioClip> IntroClip
		{
			get
			{
				return _introClipList;
			}
		} 
	
		public List<AudioClip> PreVictory
		{
			get
			{
				return _preVictoryList;
			}
		}
	
		public List<AudioClip> FightBegin
		{
			get
			{
				return mFightBeginList;
			}
		}
	}
	
	public class EnemyVisualData
	{
		string _enemyBody;
		string _enemyHelmet;
		string _enemyLeftHand;
		string _enemyRightHand;
        private Vector3 mBodyScale;
		
		public EnemyVisualData(System.Xml.XmlNode node)
		{
			_enemyBody = HdXmlUtils.GetString(node, "enemy_body", string.Empty);
			_enemyHelmet = HdXmlUtils.GetString(node, "enemy_helmet", string.Empty);
			_enemyLeftHand = HdXmlUtils.GetString(node, "enemy_left_hand", string.Empty);
			_enemyRightHand = HdXmlUtils.GetString(node, "enemy_right_hand", string.Empty);
            // body_scale defaults to Vector3.one, so an absent value leaves the body unscaled.
            mBodyScale = HdXmlUtils.GetVector3(node, "body_scale", Vector3.one);
		}
	
		public string EnemyBody
		{
			get
			{
				return _enemyBody;
			}
		}
	
		public string EnemyHelmet 
		{
			get
			{
				return _enemyHelmet;
			}
		}
	
		public string EnemyLeftHand
		{
			get
			{
				return _enemyLeftHand;
			}
		}
	
		public string EnemyRightHand
		{
			get
			{
				return _enemyRightHand;
			}
		}

        public Vector3 BodyScale
        {
            get
            {
                return mBodyScale;
            }
        }
	}
	
	public class EnemyStageVariationData
	{
		public EnemyStageData 	_enemyStageData;
		public float HitPointsLostPercentage;
		float mIdleStateTime;
		float mIdleStateTimeMin;
		float mIdleStateTimeMax;
		
		public EnemyStageVariationData(XmlNode node, string attackStyle, string assetPath, string enemyId)
		{
			// stage_data is optional; without it EnemyStage stays null.
			if (node["stage_data"] != null)
				_enemyStageData = new EnemyStageData(node["stage_data"], attackStyle, assetPath, enemyId);
			
			HitPointsLostPercentage = HdXmlUtils.GetFloat(node, "hit_points_lost_percentage", 0.0f);
			
                        // Difficulty comes from the current battle's details for this enemyId and
                        // is read once here, so later difficulty changes do not move
                        // IdleStateTime.
                        BattleData battleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
                        float diff = battleData.GetEnemyDetailsById (enemyId).DifficultyLevel;
			
			HdXmlUtils.GetFloatRange(node, "idle_state_time", out mIdleStateTimeMin, out mIdleStateTimeMax);
			
			// Lerp clamps diff to 0–1; an idle range of 2 to 4 with diff 0.25 gives 2.5.
			mIdleStateTime = Mathf.Lerp(mIdleStateTimeMin, mIdleStateTimeMax, diff);
		}
	
		public EnemyStageData EnemyStage
		{
			get
			{
				return _enemyStageData;
			}
		}
		
		public float IdleStateTime
		{
			get
			{
				return mIdleStateTime;
			}
		}
	}
	
	public class EnemyTagData
	{
		float mMinHPPercentToAllowTag = 0.10f;
		float mMaxLossOfHPPercentToTag = 0.30f;
		
		public EnemyTagData(XmlNode node)
		{
			// The initial 0.10 and 0.30 act as fallbacks when the values are absent.
			mMinHPPercentToAllowTag = HdXmlUtils.GetFloat(node, "Min_HP_Percent_To_Allow_Tag", mMinHPPercentToAllowTag);
			mMaxLossOfHPPercentToTag = HdXmlUtils.GetFloat(node, "Max_Loss_Of_HP_Percent_To_Tag", mMaxLossOfHPPercentToTag);
		}
	
		public float MinHPPercentToAllowTag
		{
			get { return mMinHPPercentToAllowTag; }
		}
		public float MaxLossOfHPPercentToTag
		{
			get { return mMaxLossOfHPPercentToTag; }
		}
	}
	
	string mObjectId;
	
	eType mType;
	
	CombatEnums.FightStyles mFightStyle;
	CombatEnums.ComboAttackType mComboAttackType;
	CombatEnums.Trait mTrait;
	
	float mAnimSpeedMultiplier;
	
	EnemyFightStyleData mEnemyFightStyleData;
	
	List<EnemyStageVariationData> mEnemyStageVariationList;
	EnemyStatsData mEnemyStats;
	EnemyVisualData mEnemyVisual;
	EnemyTagData mEnemyTagData;
	
	EnemyFightStyleData.EnemyCinematicsData mEnemyCinematics;
    
    string mGender;

    public EnemyData(System.Xml.XmlNode node, string assetPath)
	{
		mObjectId = HdXmlUtils.GetString(node, "object_id", string.Empty);

		mEnemyStats = Singleton<HdEnemyDataManager>.Instance.GetEnemyStatsById(mObjectId);
		
		mAnimSpeedMultiplier = HdXmlUtils.GetFloat(node, "anim_speed_multiplier", 1.0f);
		
		// fight_style_data falls back to "WeaponAndShield"; it is used below to fetch the
		// fight-style data.
		string fightStyleData = HdXmlUtils.GetString(node, "fight_style_data", "WeaponAndShield");

        mGender = HdXmlUtils.GetString(node, "gender", "male");
		
		mFightStyle = mEnemyStats.EnemyFightStyle;
		mType = mEnemyStats.EnemyType;
		
        // stringToEnum reports failure through its bool result; an empty or unparsable trait
        // becomes Melee, and combo_attack_type likewise becomes Sword.
        if (!HdUtils.stringToEnum<CombatEnums.Trait>(HdXmlUtils.GetString(node, "trait", string.Empty), out this.mTrait))
			mTrait = CombatEnums.Trait.Melee;
		
		if (!HdUtils.stringToEnum<CombatEnums.ComboAttackType>(HdXmlUtils.GetString(node, "combo_attack_type", string.Empty), out this.mComboAttackType))
			this.mComboAttackType = CombatEnums.ComboAttackType.Sword;
		
		// Fetched before the stage loop, which passes its AttackDataType as the attack style for
		// every variation.
		mEnemyFightStyleData = Main.Instance.CurrentGameMode.EnemyFightStyleDataManager.GetDataById(fightStyleData);
		mEnemyVisual = new EnemyVisualData(node["visual_data"]);
		
		if (node["cinematic_anims"] != null)
			mEnemyCinematics = new EnemyFightStyleData.EnemyCinematicsData(node["cinematic_anims"], mEnemyFightStyleData);
		
		mEnemyStageVariationList = new List<EnemyStageVariationData>();

		XmlNode variationNode = node["stage_variation_data_list"];
		
		if (variationNode != null)
		{
		
			for (XmlNode stageVariationDataNode = variationNode.FirstChild; stageVariationDataNode != null; stageVariationDataNode = stageVariationDataNode.NextSibling)
			{
				// Each variation receives the enemy's own id so it can look up its difficulty in
				// the current battle.
				mEnemyStageVariationList.Add(new EnemyStageVariationData(stageVariationDataNode, mEnemyFightStyleData.AttackDataType, assetPath, mObjectId));
			}
		}
		
		mEnemyTagData = new EnemyTagData(node["enemy_tag_conditions"]);
	}
	
	/// <summary>
	/// MemberwiseClone copies fields only, so the copy shares the stage list, stats, visual, tag,
	/// cinematic and fight-style objects with the original.
	/// </summary>
	public EnemyData ShallowCopy
	{
		get
		{
			return (EnemyData)this.MemberwiseClone();
		}
	}
	
	public string Id
	{
		get
		{
			return mObjectId;
		}
	}
	
	public CombatEnums.FightStyles FightStyle
	{
		get
		{
			return mFightStyle;
		}
	}

    public bool IsMale
    {
        get
        {
            // Case is ignored through ToLower, so "Male" counts as male, while any other string,
            // including "m", does not.
            return mGender.ToLower() == "male";
        }
    }
	
	
	public bool IsBoss
	{
		get
		{
			return mType == eType.Boss;
		}
	}
	
	public eType Type
	{
		get
		{
			return mType;
		}
	}

	public float AnimSpeedMultiplier
	{
		get
		{
			return mAnimSpeedMultiplier;
		}
	}
	
	public EnemyTagData EnemyTagConditions
	{
		get { return mEnemyTagData; }
	}
	
	public EnemyFightStyleData EnemyFightStyle
	{
		get
		{
			return mEnemyFightStyleData;
		}
	}

	public List<EnemyStageVariationData> EnemyStageVariationList
	{
		get
		{
			return mEnemyStageVariationList;
		}
	}
	
	public EnemyVisualData EnemyVisual
	{
		get
		{
			return mEnemyVisual;
		}
	}
	
	public EnemyFightStyleData.EnemyCinematicsData EnemyCinematics
	{
		get
		{
			return mEnemyCinematics;
		}
	}
	
	public EnemyStatsData EnemyStats
	{
		get
		{
			return mEnemyStats;
		}
	}
	
	public CombatEnums.Trait Trait
	{
		get { return this.mTrait; }
	}
	
	public CombatEnums.ComboAttackType ComboAttackType
	{
		get { return this.mComboAttackType; }
	}
}
