/*
 * Holds one achievement or challenge definition read from an XML node: its name, texts, type,
 * flags, difficulty, target range, per-stat targets and an optional reward. The constructor reads
 * every field once, and subclasses read their own targets after it. The victory definition also
 * adds keys to the property dictionary. Stat targets the XML leaves out stay at -1, and the same
 * values are gathered by element name in ListOfTargetProperties. ShallowCopy returns a member-wise
 * copy that shares the reward and the dictionary with the original.
 */
using System;
using System.Xml;

using UnityEngine;
using System.Collections.Generic;

public class HdAchievementData
{
	/// <summary>
	/// Parsed by name from the "type" element; when that element is missing, the text passed in is
	/// "None".
	/// </summary>
	public enum Type
	{
		KillEnemy,
		PlayerLevel,
		Tutorial,
		PlayerScore,
		PlayerVictory,
		PlayerXP,
		PlayerStreak,
		SlashEnemy,
		PlayerBlock,
		PlayerParry,
		FPStreak,
		WinSingleBattle,
		None
	}
	
	/// <summary>
	/// Any is the default for "final_blow". HdAchievementDefeatEnemy.IsValidFinalHit accepts every
	/// final blow when the definition holds Any.
	/// </summary>
	public enum FinalBlow
	{
		Slash,
		Scratch,
		Rage,
		Any		
	}

	protected string mAchievementName;
	protected string mDescription;
	protected string mDescOnCompletion;
    protected string mIconPath = string.Empty;
   
    protected Type achievementType;
		
    protected bool mFinalAchievement;
    protected bool mIsLeaderboard;
    protected bool mIsSkillChallenge;
	
    protected HdReward mReward;
    protected int mDifficulty;
    protected int mMin;
    protected int mMax;
		
    protected int mTargetLabourIndex;
    protected int mIncreament;
    protected int mTargetBlockCount;
    protected int mTargetParryCount;
    protected int mTargetRageCount;
    protected int mTargetScratchCount;
    protected int mTargetSlashCount;
    protected int mTargetTagCount;
    protected int mTargetHealth;
    protected Vector2 mTeamSize;
    protected FinalBlow mFinalBlowType;
    protected Dictionary<string, int> mListOfTargetProperties;

    public HdAchievementData(XmlNode node)
    {
        mAchievementName = HdXmlUtils.GetString(node, "name", string.Empty);
        HdUtils.stringToEnum<Type>(HdXmlUtils.GetString(node, "type", Type.None.ToString()), out achievementType);
        mDescription = HdXmlUtils.GetString(node, "description", string.Empty);
        mDescOnCompletion = HdXmlUtils.GetString(node, "on_completion", string.Empty);
        mIconPath = HdXmlUtils.GetString(node, "icon_path", string.Empty);
		
        mFinalAchievement = HdXmlUtils.GetBool(node, "final_achievement", false);
        mIsLeaderboard = HdXmlUtils.GetBool(node, "is_leaderboard", false);
        mIsSkillChallenge = HdXmlUtils.GetBool(node, "is_skill", false);

        mDifficulty = HdXmlUtils.GetInt(node, "difficulty", 0);
        mTargetLabourIndex = HdXmlUtils.GetInt(node, "unlock_labor_index", 0);
        // GetIntRange fills both mMin and mMax from the single "range" element; they are exposed
        // as MinTarget and MaxTarget.
        HdXmlUtils.GetIntRange(node, "range", out mMin, out mMax);
        mIncreament = HdXmlUtils.GetInt(node, "increament", 0);

        // A missing stat element keeps -1 rather than 0, so an absent condition can be told apart
        // from an explicit target of zero.
        mTargetBlockCount = HdXmlUtils.GetInt(node, "block", -1);
        mTargetRageCount = HdXmlUtils.GetInt(node, "rage", -1);
        mTargetParryCount = HdXmlUtils.GetInt(node, "parry", -1);
        mTargetScratchCount = HdXmlUtils.GetInt(node, "scratch", -1);
        mTargetSlashCount = HdXmlUtils.GetInt(node, "slash", -1);
        mTargetTagCount = HdXmlUtils.GetInt(node, "tagging", -1);
        mTargetHealth = HdXmlUtils.GetInt(node, "health", -1);
        mTeamSize = HdXmlUtils.GetVector2(node, "team_size", Vector2.zero);
		
        // Keys are the same element names the targets were read from. The values are copies of the
        // ints above, taken after they were read. Subclasses add further keys, and Dictionary.Add
        // throws if a subclass repeats one of these.
        mListOfTargetProperties = new Dictionary<string, int>
		{
			{"block", mTargetBlockCount},
			{"rage", mTargetRageCount},
			{"parry", mTargetParryCount},
			{"scratch", mTargetScratchCount},
			{"slash", mTargetSlashCount},
			{"tagging", mTargetTagCount},
			{"health", mTargetHealth}	
		};
        string type = HdXmlUtils.GetString(node, "final_blow", FinalBlow.Any.ToString());
        HdUtils.stringToEnum<FinalBlow>(type, out mFinalBlowType);

        // With no "reward" child, mReward stays null and Reward returns null.
        if (node["reward"] != null)
        {
            mReward = new HdReward(node["reward"]);
        }
    }

    /// <summary>
    /// MemberwiseClone copies each field, so the copy shares mReward and mListOfTargetProperties
    /// with the original. Setting AchievementName, Description or DescOnCompletion on the copy
    /// replaces only the copy's string.
    /// </summary>
    public HdAchievementData ShallowCopy()
    {
        return (HdAchievementData)base.MemberwiseClone();
    }
		
	public string AchievementName {
		get {
			return this.mAchievementName;
		}
		set {
			this.mAchievementName = value;
		}
	}

	public string Description {
		get {
			return this.mDescription;
		}
		set {
			this.mDescription = value;
		}
	}

	public string DescOnCompletion {
		get {
			return this.mDescOnCompletion;
		}
		set {
			this.mDescOnCompletion = value;
		}
	}

	public string IconPath {
		get {
			return this.mIconPath;
		}
	}

	public Type AchievementType {
		get {
			return this.achievementType;
		}
	}

	public bool FinalAchievement {
		get {
			return this.mFinalAchievement;
		}
	}

	public bool IsLeaderboard {
		get {
			return this.mIsLeaderboard;
		}
	}

	public bool IsSkillChallenge {
		get {
			return this.mIsSkillChallenge;
		}
	}

	public HdReward Reward {
		get {
			return this.mReward;
		}
	}

	public int Difficulty {
		get {
			return this.mDifficulty;
		}
	}

	public int MinTarget {
		get {
			return this.mMin;
		}
	}

	public int MaxTarget {
		get {
			return this.mMax;
		}
	}

	public int TargetLabourIndex {
		get {
			return this.mTargetLabourIndex;
		}
	}

	public int Increament {
		get {
			return this.mIncreament;
		}
	}

	public int TargetBlockCount {
		get {
			return this.mTargetBlockCount;
		}
	}

	public int TargetRageCount {
		get {
			return this.mTargetRageCount;
		}
	}

	public int TargetParryCount {
		get {
			return this.mTargetParryCount;
		}
	}

	public int TargetScratchCount {
		get {
			return this.mTargetScratchCount;
		}
	}

	public int TargetSlashCount {
		get {
			return this.mTargetSlashCount;
		}
	}

	public int TargetHealth {
		get {
			return this.mTargetHealth;
		}
	}

	public int TargetTagCount {
		get {
			return this.mTargetTagCount;
		}
	}

	public Vector2 TeamSize {
		get {
			return this.mTeamSize;
		}
	}

	public FinalBlow FinalBlowType {
		get {
			return this.mFinalBlowType;
		}
	}

	public Dictionary<string, int> ListOfTargetProperties {
		get {
			return this.mListOfTargetProperties;
		}
	}
}
