/*
 * Holds one hero's fixed definition read from an XML node: identity and display strings, combat
 * enums, base attack and hit points, dodge and block hold times, four default equipment slots with
 * upgrade levels, and sub-objects for stamina, store UI animations and victory animations. Every
 * value is set once in the constructor, which also passes child nodes to PlayerStamina,
 * HeroUIAnimationData and PlayerCombatData.VictoryData for them to parse. The values are exposed
 * afterwards only through read-only properties.
 */
using System;
using System.Xml;

public class HeroData
{
	/// <summary>
	/// Groups the four equipment slots. Each slot holds an item id and a starting upgrade level,
	/// and both come from one child of the equipment element.
	/// </summary>
	private struct Equipment
	{
		public string armor;

		public string weapon;

		public string block;

		public string defender;

		public int defaultArmourUpgradeLevel;

		public int defaultWeaponUpgradeLevel;

		public int defaultBlockUpgradeLevel;

		public int defaultDefenderUpgradeLevel;
	}

	private string mObjectId;

	private string mDisplayName;

	private string mGender;

	private string mDefaultModel;

	private string mImagePath;

	private HeroData.Equipment mEquipment;

	private float mDodgeHoldTime;

	private float mBlockHoldTime;

	private string mEquipableItemTable;

	private float mAttackPower;

	private float mHitPoints;

	private HeroUIAnimationData mUIAnimationData;

	private PlayerCombatData.VictoryData mVictoryAnimData;

	private CombatEnums.ComboAttackType mComboAttackType;

	private CombatEnums.ComboAttackType mPrimaryAttackType;

	private CombatEnums.Trait mTrait;

	private PlayerStamina mStamina;

	private CombatEnums.FightStyles mFightStyle;

	private CombatEnums.ComboAttackType mFinishingMoveType;

	private string mFinishingMoveSFX;

	private string mAttackBuySFX;

	private string mBlockBuySFX;

	public string ObjectId
	{
		get
		{
			return this.mObjectId;
		}
	}

	public string DisplayName
	{
		get
		{
			return this.mDisplayName;
		}
	}

	public string ImagePath
	{
		get
		{
			return this.mImagePath;
		}
	}

	/// <summary>
	/// ToLower makes the check case-insensitive, so "Male" and "MALE" both give true, while any
	/// other text, including an empty string, gives false.
	/// </summary>
	public bool IsMale
	{
		get
		{
			return this.mGender.ToLower() == "male";
		}
	}

	public CombatEnums.Trait Trait
	{
		get
		{
			return this.mTrait;
		}
	}

	public CombatEnums.ComboAttackType ComboAttackType
	{
		get
		{
			return this.mComboAttackType;
		}
	}

	public CombatEnums.ComboAttackType PrimaryAttackType
	{
		get
		{
			return this.mPrimaryAttackType;
		}
	}

	public CombatEnums.ComboAttackType FinishingMoveType
	{
		get
		{
			return this.mFinishingMoveType;
		}
	}

	public CombatEnums.FightStyles FightStyle
	{
		get
		{
			return this.mFightStyle;
		}
	}

	public string DefaultModel
	{
		get
		{
			return this.mDefaultModel;
		}
	}

	/// <summary>
	/// A slot the XML did not list never has its struct field assigned. The slot properties then
	/// return null and the matching upgrade-level properties return 0.
	/// </summary>
	public string Armor
	{
		get
		{
			return this.mEquipment.armor;
		}
	}

	public string Block
	{
		get
		{
			return this.mEquipment.block;
		}
	}

	public string Defender
	{
		get
		{
			return this.mEquipment.defender;
		}
	}

	public string Weapon
	{
		get
		{
			return this.mEquipment.weapon;
		}
	}

	public int ArmourDefaultUpgradeLevel
	{
		get
		{
			return this.mEquipment.defaultArmourUpgradeLevel;
		}
	}

	public int BlockDefaultUpgradeLevel
	{
		get
		{
			return this.mEquipment.defaultBlockUpgradeLevel;
		}
	}

	public int DefenderDefaultUpgradeLevel
	{
		get
		{
			return this.mEquipment.defaultDefenderUpgradeLevel;
		}
	}

	public int WeaponDefaultUpgradeLevel
	{
		get
		{
			return this.mEquipment.defaultWeaponUpgradeLevel;
		}
	}

	public float BlockHoldTime
	{
		get
		{
			return this.mBlockHoldTime;
		}
	}

	public float DodgeHoldTime
	{
		get
		{
			return this.mDodgeHoldTime;
		}
	}

	public string EquipableItemTable
	{
		get
		{
			return this.mEquipableItemTable;
		}
	}

	public PlayerStamina Stamina
	{
		get
		{
			return this.mStamina;
		}
	}

	public float Attack
	{
		get
		{
			return this.mAttackPower;
		}
	}

	public float Health
	{
		get
		{
			return this.mHitPoints;
		}
	}

	public HeroUIAnimationData UIAnimationData
	{
		get
		{
			return this.mUIAnimationData;
		}
	}

	public PlayerCombatData.VictoryData VictoryAnimData
	{
		get
		{
			return this.mVictoryAnimData;
		}
	}

	public string FinishingMoveSFX
	{
		get
		{
			return this.mFinishingMoveSFX;
		}
	}

	public string BlockBuySFX
	{
		get
		{
			return this.mBlockBuySFX;
		}
	}

	public string AttackBuySFX
	{
		get
		{
			return this.mAttackBuySFX;
		}
	}

	/// <summary>
	/// Reads values from node through HdXmlUtils, passing a default for each one. The equipment and
	/// ui_animation children are fetched with the XmlNode indexer, which returns null for a missing
	/// child. Both results are then indexed into, so a hero node needs both children.
	/// </summary>
	public HeroData(XmlNode node)
	{
		this.mObjectId = HdXmlUtils.GetString(node, "object_id", string.Empty);
		this.mDisplayName = HdXmlUtils.GetString(node, "display_name", string.Empty);
		this.mGender = HdXmlUtils.GetString(node, "gender", "male");
		this.mDefaultModel = HdXmlUtils.GetString(node, "default_model", string.Empty);
		// The dodge and block hold times get 1 as their default, while base attack power and hit
		// points below get 0.
		this.mDodgeHoldTime = HdXmlUtils.GetFloat(node, "dodge_hold_time", 1f);
		this.mBlockHoldTime = HdXmlUtils.GetFloat(node, "block_hold_time", 1f);
		this.mImagePath = HdXmlUtils.GetString(node, "image_path", string.Empty);
		string stringValue = HdXmlUtils.GetString(node, "fight_style", "WeaponAndShield");
		if (!HdUtils.stringToEnum<CombatEnums.FightStyles>(stringValue, out this.mFightStyle))
		{
		}
		// Each enum is parsed from its string and replaced if the parse fails. Trait falls back to
		// Melee, and the combo, primary and finishing attack types fall back to Sword. The
		// finishing type is read from the finishing_attack_type key.
		if (!HdUtils.stringToEnum<CombatEnums.Trait>(HdXmlUtils.GetString(node, "trait", string.Empty), out this.mTrait))
		{
			this.mTrait = CombatEnums.Trait.Melee;
		}
		if (!HdUtils.stringToEnum<CombatEnums.ComboAttackType>(HdXmlUtils.GetString(node, "combo_attack_type", string.Empty), out this.mComboAttackType))
		{
			this.mComboAttackType = CombatEnums.ComboAttackType.Sword;
		}
		// Passes "Sword" as the default string and also uses Sword as the fallback when parsing
		// fails.
		if (!HdUtils.stringToEnum<CombatEnums.ComboAttackType>(HdXmlUtils.GetString(node, "primary_attack_type", "Sword"), out this.mPrimaryAttackType))
		{
			this.mPrimaryAttackType = CombatEnums.ComboAttackType.Sword;
		}
		string defValue = HdXmlUtils.GetString(node, "finishing_attack_type", string.Empty);
		if (!HdUtils.stringToEnum<CombatEnums.ComboAttackType>(defValue, out this.mFinishingMoveType))
		{
			this.mFinishingMoveType = CombatEnums.ComboAttackType.Sword;
		}
		this.mAttackPower = HdXmlUtils.GetFloat(node, "base_attack_power", 0f);
		this.mHitPoints = HdXmlUtils.GetFloat(node, "base_hit_points", 0f);
		// Each slot child is optional and read the same way: its id becomes the item id, and its
		// upgrade_lvl (default 0) becomes the starting upgrade level.
		XmlNode xmlNode = node["equipment"];
		if (xmlNode["armor"] != null)
		{
			this.mEquipment.armor = HdXmlUtils.GetString(xmlNode["armor"], "id", string.Empty);
			this.mEquipment.defaultArmourUpgradeLevel = HdXmlUtils.GetInt(xmlNode["armor"], "upgrade_lvl", 0);
		}
		if (xmlNode["weapon"] != null)
		{
			this.mEquipment.weapon = HdXmlUtils.GetString(xmlNode["weapon"], "id", string.Empty);
			this.mEquipment.defaultWeaponUpgradeLevel = HdXmlUtils.GetInt(xmlNode["weapon"], "upgrade_lvl", 0);
		}
		if (xmlNode["block"] != null)
		{
			this.mEquipment.block = HdXmlUtils.GetString(xmlNode["block"], "id", string.Empty);
			this.mEquipment.defaultBlockUpgradeLevel = HdXmlUtils.GetInt(xmlNode["block"], "upgrade_lvl", 0);
		}
		if (xmlNode["defender"] != null)
		{
			this.mEquipment.defender = HdXmlUtils.GetString(xmlNode["defender"], "id", string.Empty);
			this.mEquipment.defaultDefenderUpgradeLevel = HdXmlUtils.GetInt(xmlNode["defender"], "upgrade_lvl", 0);
		}
		this.mEquipableItemTable = HdXmlUtils.GetString(node, "equipable_item", string.Empty);
		// Stamina is fetched with HdXmlUtils.GetChild, unlike the two animation blocks that
		// follow, which use the plain indexer.
		this.mStamina = new PlayerStamina(HdXmlUtils.GetChild(node, "stamina"));
		this.mUIAnimationData = new HeroUIAnimationData(node["ui_animation"]);
		this.mVictoryAnimData = new PlayerCombatData.VictoryData(node["victory_animations"]);
		// The sound effect names for the finishing move and for buying attack and block default to
		// empty strings.
		this.mFinishingMoveSFX = HdXmlUtils.GetString(node, "finishing_move_sfx", string.Empty);
		this.mAttackBuySFX = HdXmlUtils.GetString(node, "attack_buy_sfx", string.Empty);
		this.mBlockBuySFX = HdXmlUtils.GetString(node, "block_buy_sfx", string.Empty);
	}
}
