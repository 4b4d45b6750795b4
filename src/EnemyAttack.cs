/*
 * Loads enemy attack definitions from XML and blends them by difficulty. EnemyAttackData holds one
 * attack read from a node: its flags, direction and type, animation names, timings and a list of
 * overshoot-to-preparation links. EnemyAttackInterpolatorData pairs an easy and a hard
 * EnemyAttackData, fetched by id from HdEnemyDataManager. It takes flags and animation names from
 * the easy side and lerps timings between the two, including the parry window and the damage
 * moment. EnemyComboData builds an ordered list of interpolators from the ids in its node, while
 * EnemyAttack is a plain field holder with no logic.
 */
using UnityEngine;


/// <summary>
/// Plain field holder with no behaviour of its own; AttackDir starts as None until someone sets it.
/// </summary>
public class EnemyAttack {
	public float AttackPower;
	public bool PlayerCanBlock;
	public bool PlayerCanDodge;
	public bool PlayerCanParry;
	public bool PlayerCanMiss; 
	public bool IsExecutingCombo;
    public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;
    public CombatEnums.AttackType AttackType;
	public int AnimIdForCombo;
}

/// <summary>
/// One attack parsed from an XML node; after construction it changes only through its public fields
/// and property setters.
/// </summary>
public class EnemyAttackData {
	
	string mId;
	
	public bool SkipAttackStanceIn;	
	/// <summary>
	/// These true initializers are replaced in the constructor, where each flag is read with false
	/// as the fallback, so an absent attribute leaves the flag false.
	/// </summary>
	public bool PlayerCanBlock = true;
	public bool PlayerCanDodge = true;
	public bool PlayerCanParry = true;
	public bool PlayerCanMiss; 
	public bool EnableRightHandTrailFx = true;
	public bool EnableLeftHandTrailFx; 
	public bool EnableRightHandParryFx = true;
	public bool EnableLeftHandParryFx; 
	public bool CausesNoDamage;
	public bool IncreasedMiddleAttackCrossfade = true;
	
	public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;
    public CombatEnums.AttackType AttackType;
	
	public string _animPreparation;
	public string _animExecution;
	public string _animOvershoot;
	public string _animStanceOut;
	public string _animParry;
  
   /// <summary>
   /// Filled by the constructor; AttackLinkData below is an array made from it that holds the same
   /// link objects, so editing a link shows in both, but adding to the list later does not change
   /// the array.
   /// </summary>
   public System.Collections.Generic.List<EnemyAttackLinkData> AttackLinkDataList;
	
	//animation "Links"
	//Links are predefined pairs of a previous overshoot animation and a follow up preparation animation
	[System.Serializable ]
	public class EnemyAttackLinkData{
		
		public string _animOvershoot;
		public string _animPreparation;
		public float _animTime;
		
		public string AnimOvershoot{
			get{
				return _animOvershoot;
			}
			set{
				_animOvershoot = value;
			}
		}
		
		public string AnimPreparation{
			get{
				return _animPreparation;
			}
			set{
				_animPreparation = value;
			}
		}
		
		public float AnimTime {
			get{
				return _animTime;
			}
			set{
				_animTime = value;
			}
		}
		
		
	}
	
	public EnemyAttackLinkData[] AttackLinkData;
		
	public float PreparationTime;
	public float ExecutionTime;
	public float OvershootTime;
	public float StanceOutTime;
	public float ParryTime;
	public float ApplyDamageTime;
	public float ParryWindowTime;
	public float UnbreakableEffectTime;
	
	/// <summary>
	/// Reads every field from the node's children; the node needs a link_data child element,
	/// because node["link_data"] is null without one and reading FirstChild on it would throw.
	/// </summary>
	public  EnemyAttackData(System.Xml.XmlNode node)
	{
		mId = HdXmlUtils.GetString(node, "object_id", string.Empty);
		SkipAttackStanceIn = HdXmlUtils.GetBool(node, "skip_attack_stance_in", false);
		IncreasedMiddleAttackCrossfade = HdXmlUtils.GetBool(node, "increased_cross_fade", false);
		PlayerCanBlock = HdXmlUtils.GetBool(node, "player_can_block", false);
		PlayerCanDodge = HdXmlUtils.GetBool(node, "player_can_dodge", false);
		PlayerCanParry = HdXmlUtils.GetBool(node, "player_can_parry", false);
		PlayerCanMiss = HdXmlUtils.GetBool(node, "player_can_miss", false);
		EnableRightHandTrailFx = HdXmlUtils.GetBool(node, "right_trail_fx", false);
		EnableLeftHandTrailFx = HdXmlUtils.GetBool(node, "left_trail_fx", false);
		EnableRightHandParryFx = HdXmlUtils.GetBool(node, "right_parry_fx", false);
		EnableLeftHandParryFx = HdXmlUtils.GetBool(node, "left_parry_fx", false);
		CausesNoDamage = HdXmlUtils.GetBool(node, "cause_no_damage", false);
       
		// attack_type falls back to "Weak" and attack_dir to "None"; the parsed enums are written
		// straight into the fields through the out parameters.
		string attackType = HdXmlUtils.GetString(node, "attack_type", "Weak");
        HdUtils.stringToEnum<CombatEnums.AttackType>(attackType, out AttackType);
        	
		string attackDir = HdXmlUtils.GetString(node, "attack_dir", "None");
        HdUtils.stringToEnum<CombatEnums.Direction>(attackDir, out AttackDir);
		
		_animPreparation = HdXmlUtils.GetString(node, "animation_preparation", string.Empty);
		_animExecution = HdXmlUtils.GetString(node, "animation_execution", string.Empty);
		_animOvershoot = HdXmlUtils.GetString(node, "animation_overshoot", string.Empty);
		_animStanceOut = HdXmlUtils.GetString(node, "animation_stance_out", string.Empty);
		_animParry = HdXmlUtils.GetString(node, "animation_parry", string.Empty);
		
		
		// Each time falls back to zero; GetParryWindowDuration logs an error and returns 0 when
		// preparation plus execution is not positive.
		PreparationTime = HdXmlUtils.GetFloat(node, "animation_preparation_time", 0.0f);
		ExecutionTime = HdXmlUtils.GetFloat(node, "animation_execution_time", 0.0f);
		OvershootTime = HdXmlUtils.GetFloat(node, "animation_overshoot_time", 0.0f);
		StanceOutTime = HdXmlUtils.GetFloat(node, "animation_stance_out_time", 0.0f);
		ParryTime = HdXmlUtils.GetFloat(node, "parry_time", 0.0f);
		// ApplyDamageTime is used as a fraction of ExecutionTime by GetDamageTimeInExecution,
		// while ParryWindowTime is a duration compared with preparation plus execution.
		ApplyDamageTime = HdXmlUtils.GetFloat(node, "apply_damage_time", 0.0f);
		ParryWindowTime = HdXmlUtils.GetFloat(node, "parry_window_time", 0.0f);
		
		AttackLinkDataList = new System.Collections.Generic.List<EnemyAttackLinkData>();
		
		// Each child of link_data becomes one link, in document order; GetAnimPreparationLink
		// returns the first match, so order decides between links with the same overshoot name.
		for (System.Xml.XmlNode animLinkDataNode = node["link_data"].FirstChild; animLinkDataNode != null; animLinkDataNode = animLinkDataNode.NextSibling)
		{
			EnemyAttackLinkData animLinkData = new EnemyAttackLinkData();
			animLinkData.AnimOvershoot = HdXmlUtils.GetString(animLinkDataNode, "anim_overShoot", string.Empty);
			animLinkData.AnimPreparation = HdXmlUtils.GetString(animLinkDataNode, "anim_preparation", string.Empty);
			
			animLinkData.AnimTime = HdXmlUtils.GetFloat(animLinkDataNode, "anim_time", 0.0f);
			
			AttackLinkDataList.Add(animLinkData);
		}
		AttackLinkData = AttackLinkDataList.ToArray();
	
	}
	
	public string AnimPreparation{
		get{
			return _animPreparation;
		}
		set{
			_animPreparation = value;
		}
	}
	
	public string AnimExecution{
		get{
			return _animExecution;
		}
		set{
			_animExecution = value;
		}
	}
	
	public string AnimOvershoot{
		get{
			return _animOvershoot;
		}
		set{
			_animOvershoot = value;
		}
	}
	
	public string AnimStanceOut{
		get{
			return _animStanceOut;
		}
		set{
			_animStanceOut = value;
		}
	}
	
	public string AnimParry{
		get{
			return _animParry;
		}
		set{
			_animParry = value;
		}
	}
	
	public string ObjectId
    {
        get
        {
            return mId;
        }
    }
}
		
		
/// <summary>
/// Blends an easy and a hard version of one attack. Flags, direction, type and animation names come
/// from AttackEasy only, while timings take a difficulty t and return Mathf.Lerp(easy, hard, t)
/// with t clamped to 0–1. For example, t 0.5 with easy 0.4 and hard 0.2 gives 0.3.
/// </summary>
public class EnemyAttackInterpolatorData{
	
	public EnemyAttackData AttackEasy;
	public EnemyAttackData AttackHard;
		
	string mId;
	
	/// <summary>
	/// Both attacks are resolved by id under attackStyle at construction time, so they reflect what
	/// the manager holds at that moment; the methods below dereference AttackEasy and, for timings,
	/// AttackHard, so both lookups need to succeed for those calls.
	/// </summary>
	public  EnemyAttackInterpolatorData(System.Xml.XmlNode node, string attackStyle)
	{
		mId = HdXmlUtils.GetString(node, "object_id", string.Empty);
		string attackEasyId = HdXmlUtils.GetString(node, "attack_easy_node", string.Empty);
			string attackHardId = HdXmlUtils.GetString(node, "attack_hard_node", string.Empty);
			
		AttackEasy = Singleton<HdEnemyDataManager>.Instance.GetAttackDataById(attackStyle, attackEasyId);
		AttackHard = Singleton<HdEnemyDataManager>.Instance.GetAttackDataById(attackStyle, attackHardId);
	}
	
	public string ObjectId
    {
        get
        {
            return mId;
        }
    }
	
	public EnemyAttackData GetAttackEasy()
	{
		return AttackEasy;
	}
	
	public EnemyAttackData GetAttackHard()
	{
		return AttackHard;
	}
	
	public bool GetSkipAttackStanceIn()
	{
		return AttackEasy.SkipAttackStanceIn;
	}
	
	public bool GetIncreasedMiddleAttackCrossfade()
	{
		return AttackEasy.IncreasedMiddleAttackCrossfade;
	}

	public bool GetPlayerCanBlock() 
	{
		return AttackEasy.PlayerCanBlock;
	}
	
	public bool GetPlayerCanDodge() 
	{
		return AttackEasy.PlayerCanDodge;
	}

	public bool GetPlayerCanParry()
	{
		return AttackEasy.PlayerCanParry;
	}
	
	public bool GetEnableRightHandParryFx()
	{
		return AttackEasy.EnableRightHandParryFx;
	}
	
	public bool GetEnableLeftHandParryFx()
	{
		return AttackEasy.EnableLeftHandParryFx;
	}
        
	public bool GetPlayerCanMiss() 
	{
		return AttackEasy.PlayerCanMiss;
	}
	
	public bool GetEnableRightTrailFx()
	{
		return AttackEasy.EnableRightHandTrailFx;
	}
	
	public bool GetEnableLeftTrailFx()
	{
		return AttackEasy.EnableLeftHandTrailFx;
	}

	public CombatEnums.AttackType GetAttackType()
	{
		return AttackEasy.AttackType;
	}
	
	public CombatEnums.Direction GetAttackDir()
	{
		return AttackEasy.AttackDir;
	}
		
	public string GetAnimPreparation()
	{
		return AttackEasy.AnimPreparation;
	}
	
	//get animation link for preparation
	public EnemyAttackData.EnemyAttackLinkData GetAnimPreparationLink(string previousAnimOvershoot, int dificulty)
	{
		// Uses AttackEasy when dificulty is 0 and AttackHard for any other value. Returns the
		// first link whose overshoot equals previousAnimOvershoot and whose two names are
		// non-empty, or null when previousAnimOvershoot is null, the array is null or nothing
		// matches.
		EnemyAttackData.EnemyAttackLinkData returnValue = null;
		EnemyAttackData attackData = null;
		
		if (dificulty == 0)
			attackData = AttackEasy;
		else
			attackData = AttackHard;
		
		if(previousAnimOvershoot != null && attackData.AttackLinkData != null)
		{
			for(int i=0; i<attackData.AttackLinkData.Length; i++)
			{
				if(attackData.AttackLinkData[i] != null &&
					attackData.AttackLinkData[i].AnimOvershoot != string.Empty &&
					attackData.AttackLinkData[i].AnimPreparation != string.Empty &&
					attackData.AttackLinkData[i].AnimOvershoot == previousAnimOvershoot &&
					attackData.AttackLinkData[i].AnimPreparation != string.Empty)
				{
				
					returnValue = attackData.AttackLinkData[i];
					break;
				}
			}
		}
		
		
		return returnValue;
		
	}
	
	public string GetAnimExecution()
	{
		return AttackEasy.AnimExecution;
	}
	
	public string GetAnimOvershoot()
	{
		return AttackEasy.AnimOvershoot;
	}
	
	public string GetAnimStanceOut()
	{
		return AttackEasy.AnimStanceOut;
	}

	public string GetAnimParry()
	{
		return AttackEasy.AnimParry;
	}

	/// <summary>
	/// Difficulty 0 gives the easy value and 1 the hard one; values outside 0–1 are clamped by
	/// Mathf.Lerp.
	/// </summary>
	public float GetPreparationTime(float difficulty)
	{
		return Mathf.Lerp(AttackEasy.PreparationTime, AttackHard.PreparationTime, difficulty);
	}

	public float GetExecutionTime(float difficulty)
	{
		return Mathf.Lerp(AttackEasy.ExecutionTime, AttackHard.ExecutionTime, difficulty);
	}
	
	/// <summary>
	/// Lerps the AnimTime of the two given links, so both must be non-null; GetParryWindowDuration
	/// calls it with 0 and 1 to get the pure easy and hard link times.
	/// </summary>
	public float GetAnimLinkTime(float difficulty, EnemyAttackData.EnemyAttackLinkData linkEasy, EnemyAttackData.EnemyAttackLinkData linkHard)
	{
		
		return Mathf.Lerp(linkEasy.AnimTime, linkHard.AnimTime, difficulty);		

	}
	
	public float GetOvershootTime(float difficulty)
	{
		return Mathf.Lerp(AttackEasy.OvershootTime, AttackHard.OvershootTime, difficulty);
	}

	public float GetStanceOutTime(float difficulty)
	{
		return Mathf.Lerp(AttackEasy.StanceOutTime, AttackHard.StanceOutTime, difficulty);
	}
	
	/// <summary>
	/// Not interpolated: this is the easy attack's ParryTime at every difficulty.
	/// </summary>
	public float GetParryTime()
	{
		return AttackEasy.ParryTime;   
	}
	
	/// <summary>
	/// ApplyDamageTime is scaled by each side's own ExecutionTime before blending: easy 0.5 of 0.6
	/// gives 0.3, hard 0.5 of 0.4 gives 0.2, and difficulty 0.5 gives 0.25.
	/// </summary>
	public float GetDamageTimeInExecution(float difficulty)
	{
		float attackEasyTime = AttackEasy.ApplyDamageTime * AttackEasy.ExecutionTime;
		float attackHardTime = AttackHard.ApplyDamageTime * AttackHard.ExecutionTime;
		
		return Mathf.Lerp(attackEasyTime, attackHardTime, difficulty);
	}
	
	/// <summary>
	/// Returns how long the parry window lasts at this difficulty. Each side's ParryWindowTime
	/// becomes a share of that side's preparation plus execution, the two shares are lerped, and
	/// the result is scaled by the lerped total. For example, easy 0.25 of 1.0 is 25% and hard 0.12
	/// of 0.6 is 20%, so difficulty 0.5 gives a 22.5% share of a 0.8 total, or 0.18.
	/// </summary>
	public float GetParryWindowDuration(float difficulty, EnemyAttackData.EnemyAttackLinkData linkDataEasy, EnemyAttackData.EnemyAttackLinkData linkDataHard)
	{
		float easyAttackTotalDuration = GetPreparationTime(0.0f) + GetExecutionTime(0.0f);
		float hardAttackTotalDuration = GetPreparationTime(1.0f) + GetExecutionTime(1.0f);
			
		float easyParryWindowInPercent = AttackEasy.ParryWindowTime / easyAttackTotalDuration;
		float hardParryWindowInPercent = AttackHard.ParryWindowTime /  hardAttackTotalDuration;
		
		//handle the case when dealing with animation links
		//that changes the percentage of a parry
		if(linkDataEasy != null && linkDataHard != null ) 
		{
			// When both links are given, link time takes the place of preparation time in the
			// totals; the shares keep the values computed above from the non-link totals and are
			// only capped at 1.
			easyAttackTotalDuration = GetAnimLinkTime(0.0f,linkDataEasy, linkDataHard) +
				GetExecutionTime(0.0f);
			
			hardAttackTotalDuration = GetAnimLinkTime(1.0f, linkDataEasy, linkDataHard) +
				GetExecutionTime(1.0f);
	
			if(easyParryWindowInPercent > 1)
				easyParryWindowInPercent = 1.0f;
			if(hardParryWindowInPercent > 1)
				hardParryWindowInPercent = 1.0f;
			
		}
		
		// A non-positive total logs an error and gives a zero-length window rather than scaling by
		// it.
		if(easyAttackTotalDuration <= 0 || hardAttackTotalDuration <= 0)
		{
			Debug.LogError("EnemyAttackInterpolatorAsset: Problem with the attack animation time");
			return 0;
		}
		
		float parryWindowInPercent = Mathf.Lerp(
			easyParryWindowInPercent,
			hardParryWindowInPercent,
			difficulty);
		
	
		
		// The final scale uses the total at the requested difficulty, again with link time in
		// place of preparation time when both links are given.
		float attackTotalDuration = GetPreparationTime(difficulty) + GetExecutionTime(difficulty);
		
		if(linkDataEasy != null && linkDataHard != null )			
			attackTotalDuration = GetAnimLinkTime(difficulty,
				linkDataEasy, linkDataHard)+		              
				GetExecutionTime(difficulty);	
		
		return parryWindowInPercent * attackTotalDuration;
	}
	
	/// <summary>
	/// Start of the parry window, measured from the beginning of the attack. The window is placed
	/// so that it ends when execution ends: start = (preparation or link time) + execution -
	/// duration, so a total of 0.8 and a window of 0.18 start at 0.62. lastAttackData must be
	/// non-null, because its overshoot animation selects the links.
	/// </summary>
	public float GetParryWindowStart(float difficulty, EnemyAttackInterpolatorData lastAttackData)
	{
		EnemyAttackData.EnemyAttackLinkData linkDataStartEasy = GetAnimPreparationLink(lastAttackData.GetAnimOvershoot(),0);
		EnemyAttackData.EnemyAttackLinkData linkDataHardEasy = GetAnimPreparationLink(lastAttackData.GetAnimOvershoot(), 1);			
	
		// The link branch runs only when both the easy and the hard attack have a link for that
		// overshoot; otherwise preparation time is used, and GetParryWindowDuration also ignores a
		// single link because it needs both.
		if(linkDataStartEasy != null && linkDataHardEasy != null){
			return GetAnimLinkTime(difficulty, linkDataStartEasy, linkDataHardEasy) + GetExecutionTime(difficulty)
				- GetParryWindowDuration(difficulty, linkDataStartEasy, linkDataHardEasy);
		}	
		else return GetPreparationTime(difficulty) + GetExecutionTime(difficulty)
			- GetParryWindowDuration(difficulty, linkDataStartEasy, linkDataHardEasy);
		
	}
	
	public bool GetCausesNoDamage()
	{
		return AttackEasy.CausesNoDamage;
	}
	
	public float GetUnbreakableEffectTime(float difficulty)
	{
		return Mathf.Lerp(AttackEasy.UnbreakableEffectTime, AttackHard.UnbreakableEffectTime, difficulty);
	}
}
		
/// <summary>
/// A combo: an ordered list of interpolated attacks looked up by id, plus its combo type.
/// </summary>
public class EnemyComboData
{
	string mId;
	
	public CombatEnums.EnemyComboType ComboType;
	
	public System.Collections.Generic.List<EnemyAttackInterpolatorData> mComboAttacksList;
	
	public EnemyComboData(System.Xml.XmlNode node, string attackStyle)
	{
		mId = HdXmlUtils.GetString(node, "object_id", string.Empty);
				
		// combo_type falls back to "Common".
		string comboType = HdXmlUtils.GetString(node, "combo_type", "Common");
        HdUtils.stringToEnum<CombatEnums.EnemyComboType>(comboType, out ComboType);       
		
		mComboAttacksList = new System.Collections.Generic.List<EnemyAttackInterpolatorData>();
		
		// Each child of combo_attacks holds an interpolator id as its inner XML, resolved under
		// attackStyle in document order; the node needs a combo_attacks child, or FirstChild
		// throws. Whatever the lookup returns is added to the list, null included.
		for (System.Xml.XmlNode comboNode = node["combo_attacks"].FirstChild; comboNode != null; comboNode = comboNode.NextSibling)
		{
			EnemyAttackInterpolatorData tempAttack = Singleton<HdEnemyDataManager>.Instance.GetInterpolatorDataById(attackStyle, comboNode.InnerXml);
			mComboAttacksList.Add(tempAttack);
		}
	}
	
	/// <summary>
	/// Builds a new array on each access, so callers cannot change the list through it, but every
	/// read makes a copy.
	/// </summary>
	public EnemyAttackInterpolatorData[] ComboAttacks
	{
		get
		{
			return this.mComboAttacksList.ToArray();
		}
	}
	
    public string ObjectId
    {
        get
        {
            return mId;
        }
    }
}
