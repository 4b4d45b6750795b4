/*
 * Turns one XML description of an enemy fight style into a set of per-state settings that the
 * combat code reads: animation clip names, timings, blend values, blood resource paths and
 * cinematic defaults. The outer constructor reads the style's identity attributes. It then hands
 * each named child of the data element to a nested class, whose constructor reads attributes with
 * fallback values and, for the state classes, stores a back reference to the outer object. When
 * the bundle manager reports that assets come from bundles, the constructor also starts an
 * asynchronous load of the style's animation bundle through a handle that Destroy later releases.
 * ComboData and ComboAnimAndDamgeData parse combo lists, but the outer constructor does not build
 * them.
 */
using System;
using System.Text;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds every parsed setting for one fight style. An instance is usable as soon as its constructor
/// returns, because all state data is read synchronously. Only the animation bundle load continues
/// in the background, and Destroy must be called to let go of that load's handle.
/// </summary>
public class EnemyFightStyleData
{
    /// <summary>
    /// Filled by stringToEnum from the style name. The constructor carries on whether or not that
    /// conversion succeeds, so a name that is not a FightStyles member still produces a fully
    /// loaded object.
    /// </summary>
    public CombatEnums.FightStyles FightStyle;
    public EnemyStateIdleData EnemyStateIdle;
    public EnemyStateBlockData EnemyStateBlock;
    public EnemyStateSecondChanceData EnemyStateSecondChance;
    public EnemyStateAttackData EnemyStateAttack;
    public EnemyStateVulnerableData EnemyStateVulnerable;
    public EnemyStateDeadData EnemyStateDead;
    public EnemyStateVictoryData EnemyStateVictory;
    public EnemyStateCrossFadeData EnemyStateCrossFade;
    public EnemyStateScratchData EnemyStateScratch;

    /// <summary>
    /// Built from the enemy_cinematics child and also returned by the EnemyCinematics property, so
    /// code that writes this public field changes what the property returns.
    /// </summary>
    public EnemyCinematicsData _enemyCinematics;
    public EnemyCinematicsData _enemyBossCinematics;

    private string mName;
    /// <summary>
    /// Goes between the style folder and the '@' in GetAnimClipPath. When file_prefix is absent it
    /// is passed as string.Empty, so the clip name follows the '@' directly.
    /// </summary>
    private string mFilePrefix;
    private string mAttackDataType;
    private string mAudioType;

    /// <summary>
    /// Stays null unless the XML has both a sound child and an effects child under it, so readers
    /// of EnemySounds must handle null.
    /// </summary>
    private EnemySoundsData _enemySounds = null;

    /// <summary>
    /// Copied once from BundleManager during construction. Later changes to the manager's flag do
    /// not affect an existing instance.
    /// </summary>
    private bool mLoadingFromBundles = false;
    /// <summary>
    /// Created for every instance, even when nothing is loaded from bundles, so Destroy always has
    /// a handle to release.
    /// </summary>
    private BundleHandle mBundleHandle;

    private TagInData mTagInData;
    private TagOutData mTagOutData;

    /// <summary>
    /// Expects a style node that has a data child element. Each nested reader gets its own named
    /// child of data, and the bundle load is started last, after all XML reading is done.
    /// </summary>
    public EnemyFightStyleData(XmlNode node)
    {
        mName = HdXmlUtils.GetString(node, "name", string.Empty);
        mFilePrefix = HdXmlUtils.GetString(node, "file_prefix", string.Empty);
        // Fallbacks chain: attack_data_type falls back to the name, and audio_type then falls back
        // to whatever attack data type was chosen. For example, a node with name "Sword" and
        // neither of the other attributes gives Sword for all three, while
        // attack_data_type="Heavy" alone makes both AttackDataType and AudioType Heavy.
        mAttackDataType = HdXmlUtils.GetString(node, "attack_data_type", mName);
        mAudioType = HdXmlUtils.GetString(node, "audio_type", mAttackDataType);

        // The handle is keyed by the style name as written, without the lower-casing applied to
        // the bundle name below.
        mBundleHandle = new BundleHandle(mName);

        // The result of the conversion is ignored, so a failed conversion does not stop loading.
        if( ! HdUtils.stringToEnum<CombatEnums.FightStyles>(mName, out FightStyle))
        {
        }

        // The XmlNode indexer returns the first child element with this name, or null. Every line
        // below dereferences dataNode, so a style without a data element throws
        // NullReferenceException at the first state constructor.
        XmlNode dataNode = node["data"];

        // Each state object gets this while the outer constructor is still running, and the shown
        // constructors only store it. They must not read sibling fields through it during
        // construction: for example, EnemyStateAttack is still null while EnemyStateIdle is being
        // built. Scratch is built before Block even though its field is declared later.
        EnemyStateIdle = new EnemyStateIdleData(dataNode["idle_data"], this);
        EnemyStateScratch = new EnemyStateScratchData(dataNode["scratch_data"], this);
        EnemyStateBlock = new EnemyStateBlockData(dataNode["block_data"], this);
        EnemyStateSecondChance = new EnemyStateSecondChanceData(dataNode["second_chance_data"], this);
        EnemyStateAttack = new EnemyStateAttackData(dataNode["attack_data"], this);
        EnemyStateVulnerable = new EnemyStateVulnerableData(dataNode["vulnerable_data"], this);
        EnemyStateDead = new EnemyStateDeadData(dataNode["dead_data"], this);
        EnemyStateVictory = new EnemyStateVictoryData(dataNode["victory_data"], this);
        EnemyStateCrossFade = new EnemyStateCrossFadeData(dataNode["crossfade_data"], this);

        // Tag data classes take only their node and keep no back reference to the style.
        mTagInData = new TagInData(dataNode["tag_in_data"]);
        mTagOutData = new TagOutData(dataNode["tag_out_data"]);

        // A missing enemy_cinematics child gives a null node here. What values then result depends
        // on how HdXmlUtils treats a null node.
        _enemyCinematics = new EnemyCinematicsData(dataNode["enemy_cinematics"], this);

        // Sounds are optional at two levels. The code checks for the sound child and then its
        // effects child, and only then builds EnemySounds.
        XmlNode enemySoundNode = HdXmlUtils.GetChild(dataNode, "sound");
        if (enemySoundNode != null)
        {
            XmlNode enemyEffects = HdXmlUtils.GetChild(enemySoundNode, "effects");
            if (enemyEffects != null)
            {
                _enemySounds = new EnemySoundsData(enemyEffects);
            }
        }

        // Only load them on the start
        mLoadingFromBundles = BundleManager.Instance.LoadAssetsFromBundles;
        if (mLoadingFromBundles)
        {
            // The bundle name is the style name in lower case after a fixed prefix. For example,
            // name "Sword" gives animations_minion_generic_sword.
            string bundleName = string.Format("animations_minion_generic_{0}", mName.ToLower());
            // The load is asynchronous, so this constructor returns before the bundle is ready.
            // The same handle passed here is the one Destroy releases.
            BundleManager.Instance.LoadBundleAsync(bundleName, new BundleManager.LoadBundleCallback(OnBundleLoaded), mBundleHandle, BundleJob.AssetType.Anim);
        }
    }

    /// <summary>
    /// Releases the bundle handle created in the constructor. Call it when the style data is
    /// dropped, whether or not a bundle load was started.
    /// </summary>
    public void Destroy()
    {
        if (mBundleHandle != null)
        {
            mBundleHandle.Release();
        }
    }

    /// <summary>
    /// Builds a path from the style name, the file prefix and the clip name. For example, name
    /// "Sword", prefix "Enemy" and clip "Idle" give
    /// BundleData/Animations/Minion/Generic/Sword/Enemy@Idle. The name keeps its case here, unlike
    /// in the bundle name built in the constructor.
    /// </summary>
    public string GetAnimClipPath(string clipName)
    {
        // Encapsulating the clip path here for future pushes
        string animClipPath = string.Format("BundleData/Animations/Minion/Generic/{0}/{1}@{2}", mName, mFilePrefix, clipName);
        return animClipPath;
    }

    /// <summary>
    /// Called by BundleManager with the loaded bundle's name. It changes no state of this object,
    /// so nothing here records that the bundle has finished loading.
    /// </summary>
    private void OnBundleLoaded(string bundleName)
    {

    }

    #region Instance Properties

    public string Name
    {
        get
        {
            return mName;
        }
    }

    public string AttackDataType
    {
        get
        {
            // Equals Name unless attack_data_type was given in the XML.
            return mAttackDataType;
        }
    }

    public string AudioType
    {
        get
        {
            // Falls back first to AttackDataType and then to Name, as set up in the constructor.
            return mAudioType;
        }
    }

    // Minion cinematics data for this style
    public EnemyCinematicsData EnemyCinematics
    {
        get { return _enemyCinematics; }
    }

    // Minion sounds data for this style
    public EnemySoundsData EnemySounds
    {
        // May be null; see the note on _enemySounds.
        get { return _enemySounds; }
    }

    // Minion tag in data for this style
    public TagInData EnemyTagInData
    {
        get { return mTagInData; }
    }

    // Minion tag out data for this style
    public TagOutData EnemyTagOutData
    {
        get { return mTagOutData; }
    }
    #endregion Instance Properties

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state Idle parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateIdleData
    {
        /// <summary>
        /// Back reference to the owning style, set once in the constructor. The same pattern is
        /// used in each state data class below.
        /// </summary>
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public string _animIdle;
        public float AnimIdleTime;
        public string _animBossIdle;
        public float AnimBossIdleTime;
        public string _animStunIdleToIdle;
        public float AnimStunIdleToIdleTime;
        public string _animDmgIdleToIdle;
        public float AnimDmgIdleToIdleTime;

        // Constructor
        public EnemyStateIdleData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            _animIdle = HdXmlUtils.GetString(node, "anim_idle", string.Empty);
            AnimIdleTime = HdXmlUtils.GetFloat(node, "anim_idle_time", 0.0f);
            _animBossIdle = HdXmlUtils.GetString(node, "anim_boss_idle", string.Empty);
            // Unlike the other idle timings, which fall back to 0, the boss idle time falls back
            // to 1.0 when the attribute is missing.
            AnimBossIdleTime = HdXmlUtils.GetFloat(node, "anim_boss_idle_time", 1.0f);
            _animStunIdleToIdle = HdXmlUtils.GetString(node, "anim_stun_idle_to_idle", string.Empty);
            AnimStunIdleToIdleTime = HdXmlUtils.GetFloat(node, "anim_stun_idle_to_idle_time", 0.0f);
            _animDmgIdleToIdle = HdXmlUtils.GetString(node, "anim_dmg_idle_to_idle", string.Empty);
            AnimDmgIdleToIdleTime = HdXmlUtils.GetFloat(node, "anim_dmg_idle_to_idle_time", 0.0f);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string AnimIdle { get { return _animIdle; } }
        /// <summary>
        /// Each accessor returns the matching public field, so a write to the field is seen through
        /// the property.
        /// </summary>
        public string AnimBossIdle { get { return _animBossIdle; } }
        public string AnimStunIdleToIdle { get { return _animStunIdleToIdle; } }
        public string AnimDmgIdleToIdle { get { return _animDmgIdleToIdle; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state Scratch parameters defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateScratchData
    {
        public EnemyFightStyleData mStyle;
        
        // Attributes as defined in the XML file
        public string _animHeadUp;
        public string _animHeadDown;
        public string _animHeadRight;
        public string _animHeadLeft;
        /// <summary>
        /// The initializer value is always overwritten in the constructor. Because the XML fallback
        /// is also 1.0, a missing target_weight still ends up as 1.0.
        /// </summary>
        public float TargetWeight = 1.0f;

        // Constructor
        public EnemyStateScratchData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // Scratch anims
            _animHeadUp = HdXmlUtils.GetString(node, "anim_head_up", string.Empty);
            _animHeadDown = HdXmlUtils.GetString(node, "anim_head_down", string.Empty);
            _animHeadRight = HdXmlUtils.GetString(node, "anim_head_right", string.Empty);
            _animHeadLeft = HdXmlUtils.GetString(node, "anim_head_left", string.Empty);

            // Blend weight
            TargetWeight = HdXmlUtils.GetFloat(node, "target_weight", 1.0f);
        }
        
        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////

        public string AnimHeadUp { get { return _animHeadUp; } }
        public string AnimHeadDown { get { return _animHeadDown; } }
        public string AnimHeadRight { get { return _animHeadRight; } }
        public string AnimHeadLeft { get { return _animHeadLeft; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state Block parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateBlockData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public string _animBlockStanceIn;
        public string _animBlockStanceOut;
        public string _animBlockIdle;
        public string _animBlockDamage;
        public float AnimStanceInTime;
        public float AnimStanceOutTime;
        public float AnimIdleTime;
        public float AnimDamageTime;
        /// <summary>
        /// Read from block_idle_time, an attribute separate from anim_idle_time above, so the two
        /// idle values can differ.
        /// </summary>
        public float BlockIdleTime;

        // Constructor
        public EnemyStateBlockData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            _animBlockStanceIn = HdXmlUtils.GetString(node, "anim_block_stance_in", string.Empty);
            _animBlockStanceOut = HdXmlUtils.GetString(node, "anim_block_stance_out", string.Empty);
            _animBlockIdle = HdXmlUtils.GetString(node, "anim_block_idle", string.Empty);
            _animBlockDamage = HdXmlUtils.GetString(node, "anim_block_damage", string.Empty);

            AnimStanceInTime = HdXmlUtils.GetFloat(node, "anim_stance_in_time", 0.0f);
            AnimStanceOutTime = HdXmlUtils.GetFloat(node, "anim_stance_out_time", 0.0f);
            AnimIdleTime = HdXmlUtils.GetFloat(node, "anim_idle_time", 0.0f);
            AnimDamageTime = HdXmlUtils.GetFloat(node, "anim_damage_time", 0.0f);
            BlockIdleTime = HdXmlUtils.GetFloat(node, "block_idle_time", 0.0f);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string AnimBlockStanceIn { get { return _animBlockStanceIn; } }
        public string AnimBlockStanceOut { get { return _animBlockStanceOut; } }
        public string AnimBlockIdle { get { return _animBlockIdle; } }
        public string AnimBlockDamage { get { return _animBlockDamage; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state second change parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateSecondChanceData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public List<string> _animsReviveTaunts;

        // Constructors
        public EnemyStateSecondChanceData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // The node and its anims child are both required: if either is missing, the loop
            // header throws NullReferenceException. Every child node is visited, not only
            // elements, and its InnerXml is stored as written. For example, the text A&amp;B stays
            // A&amp;B rather than becoming A&B.
            _animsReviveTaunts = new List<string>();

            XmlNode attackNode = node["anims"];
            for (XmlNode animNode = attackNode.FirstChild; animNode != null; animNode = animNode.NextSibling)
            {
                // Entries keep document order, and duplicates are kept.
                _animsReviveTaunts.Add(animNode.InnerXml);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public List<string> AnimsReviveTaunts { get { return _animsReviveTaunts; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state attack parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateAttackData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public string _animAttackStanceIn;
        public string _animAttackStanceOut;
        public float AttackStanceInTime;
        public float AttackStanceOutTime;
        public float AttackDodgeSlowdownRate;
        public float AttackDodgeSlowdownAllTime;
        public float AttackDodgeSlowdownEnemyTime;

        public float AttackParrySlowdownRate;
        public float AttackParrySlowdownAllTime;

        public float AnimMiddleParryTime;
        public float AnimLastParryTime;

        public string _animParryWeakUp;
        public string _animParryWeakUpRight;
        public string _animParryWeakRight;
        public string _animParryWeakDownRight;
        public string _animParryWeakDown;
        public string _animParryWeakDownLeft;
        public string _animParryWeakLeft;
        public string _animParryWeakUpLeft;

        public string _animParryStrongUp;
        public string _animParryStrongUpRight;
        public string _animParryStrongRight;
        public string _animParryStrongDownRight;
        public string _animParryStrongDown;
        public string _animParryStrongDownLeft;
        public string _animParryStrongLeft;
        public string _animParryStrongUpLeft;

        public string _animParryBreak;

        public string _bloodTexture0;
        public string _bloodTexture1;

        // Constructors
        public EnemyStateAttackData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            _animAttackStanceIn = HdXmlUtils.GetString(node, "anim_attack_stance_in", string.Empty);
            _animAttackStanceOut = HdXmlUtils.GetString(node, "anim_attack_stance_out", string.Empty);
            AttackStanceInTime = HdXmlUtils.GetFloat(node, "attack_stance_in_time", 0.0f);
            AttackStanceOutTime = HdXmlUtils.GetFloat(node, "attack_stance_out_time", 0.0f);
            AttackDodgeSlowdownRate = HdXmlUtils.GetFloat(node, "attack_dodge_slowdown_rate", 0.0f);
            AttackDodgeSlowdownAllTime = HdXmlUtils.GetFloat(node, "attack_dodge_slowdown_all_time", 0.0f);
            AttackDodgeSlowdownEnemyTime = HdXmlUtils.GetFloat(node, "attack_dodge_slowdown_enemy_time", 0.0f);

            AttackParrySlowdownRate = HdXmlUtils.GetFloat(node, "attack_parry_slowdown_rate", 0.0f);
            AttackParrySlowdownAllTime = HdXmlUtils.GetFloat(node, "attack_parry_slowdown_all_time", 0.0f);

            AnimMiddleParryTime = HdXmlUtils.GetFloat(node, "anim_middle_parry_time", 0.0f);
            AnimLastParryTime = HdXmlUtils.GetFloat(node, "anim_last_parry_time", 0.0f);

            // Eight directional weak parry clips and eight strong ones follow, each falling back
            // to an empty string when its attribute is missing.
            _animParryWeakUp = HdXmlUtils.GetString(node, "anim_parry_weak_up", string.Empty);
            _animParryWeakUpRight = HdXmlUtils.GetString(node, "anim_parry_weak_up_right", string.Empty);
            _animParryWeakRight = HdXmlUtils.GetString(node, "anim_parry_weak_right", string.Empty);
            _animParryWeakDownRight = HdXmlUtils.GetString(node, "anim_parry_weak_down_right", string.Empty);
            _animParryWeakDown = HdXmlUtils.GetString(node, "anim_parry_weak_down", string.Empty);
            _animParryWeakDownLeft = HdXmlUtils.GetString(node, "anim_parry_weak_down_left", string.Empty);
            _animParryWeakLeft = HdXmlUtils.GetString(node, "anim_parry_weak_left", string.Empty);
            _animParryWeakUpLeft = HdXmlUtils.GetString(node, "anim_parry_weak_up_left", string.Empty);

            _animParryStrongUp = HdXmlUtils.GetString(node, "anim_parry_strong_up", string.Empty);
            _animParryStrongUpRight = HdXmlUtils.GetString(node, "anim_parry_strong_up_right", string.Empty);
            _animParryStrongRight = HdXmlUtils.GetString(node, "anim_parry_strong_right", string.Empty);
            _animParryStrongDownRight = HdXmlUtils.GetString(node, "anim_parry_strong_down_right", string.Empty);
            _animParryStrongDown = HdXmlUtils.GetString(node, "anim_parry_strong_down", string.Empty);
            _animParryStrongDownLeft = HdXmlUtils.GetString(node, "anim_parry_strong_down_left", string.Empty);
            _animParryStrongLeft = HdXmlUtils.GetString(node, "anim_parry_strong_left", string.Empty);
            _animParryStrongUpLeft = HdXmlUtils.GetString(node, "anim_parry_strong_up_left", string.Empty);

            _animParryBreak = HdXmlUtils.GetString(node, "anim_parry_break", string.Empty);

            // These are resource paths. They are only loaded when BloodTexture0 or BloodTexture1
            // is read.
            _bloodTexture0 = HdXmlUtils.GetString(node, "blood_texture_0", string.Empty);
            _bloodTexture1 = HdXmlUtils.GetString(node, "blood_texture_1", string.Empty);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string AnimAttackStanceIn { get { return _animAttackStanceIn; } }
        public string AnimAttackStanceOut { get { return _animAttackStanceOut; } }
        public string AnimParryWeakUp { get { return _animParryWeakUp; } }
        public string AnimParryWeakUpRight { get { return _animParryWeakUpRight; } }
        public string AnimParryWeakRight { get { return _animParryWeakRight; } }
        public string AnimParryWeakDownRight { get { return _animParryWeakDownRight; } }
        public string AnimParryWeakDown { get { return _animParryWeakDown; } }
        public string AnimParryWeakDownLeft { get { return _animParryWeakDownLeft; } }
        public string AnimParryWeakLeft { get { return _animParryWeakLeft; } }
        public string AnimParryWeakUpLeft { get { return _animParryWeakUpLeft; } }
        
        public string AnimParryStrongUp { get { return _animParryStrongUp; } }
        public string AnimParryStrongUpRight { get { return _animParryStrongUpRight; } }
        public string AnimParryStrongRight { get { return _animParryStrongRight; } }
        public string AnimParryStrongDownRight { get { return _animParryStrongDownRight; } }
        public string AnimParryStrongDown { get { return _animParryStrongDown; } }
        public string AnimParryStrongDownLeft { get { return _animParryStrongDownLeft; } }
        public string AnimParryStrongLeft { get { return _animParryStrongLeft; } }
        public string AnimParryStrongUpLeft { get { return _animParryStrongUpLeft; } }
        public string AnimParryBreak { get { return _animParryBreak; } }
        
        /// <summary>
        /// Each read calls HdResources.Load again; nothing is cached here. The as cast gives null
        /// when the loaded object is not a Texture2D.
        /// </summary>
        public Texture2D BloodTexture0 { get { return HdResources.Load(_bloodTexture0) as Texture2D; } }
        public Texture2D BloodTexture1 { get { return HdResources.Load(_bloodTexture1) as Texture2D; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state Vulnerable parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateVulnerableData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public float VulnerableSubTime;
        public float VulnerableBlockSubTime;
        public float VulnerableParrySubTime;

        public float DamageWeakAnimTime;
        public float DamageStrongAnimTime;
        public float DamageSideAnimTime;
        public float DamageIdleAnimTime;
        public float DamageBlockAnimTime;
        public float DamageParryIdleAnimTime;
        public float ComboDamageAnimTime;

        /// <summary>
        /// The damage clip names are private and readable only through the properties below, while
        /// the blood texture paths stay public fields.
        /// </summary>
        private string _animDamageWeakLeft;
        private string _animDamageWeakRight;
        private string _animDamageWeakUp;
        private string _animDamageWeakDown;
        private string _animDamageStrongLeft;
        private string _animDamageStrongRight;
        private string _animDamageStrongUp;
        private string _animDamageStrongDown;
        private string _animDamageSideLeft;
        private string _animDamageSideRight;
        private string _animDamageIdle;
        private string _animDamageBlock;
        private string _animDamageParryIdle;

        public string _bloodTexture0;
        public string _bloodTexture1;
        public string _bloodTexture2;
        public string _bloodTexture3;

        // Constructor
        public EnemyStateVulnerableData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // All vulnerable and damage timings fall back to 0 when their attribute is missing.
            VulnerableSubTime = HdXmlUtils.GetFloat(node, "vulnerable_sub_time", 0.0f);
            VulnerableBlockSubTime = HdXmlUtils.GetFloat(node, "vulnerable_block_sub_time", 0.0f);
            VulnerableParrySubTime = HdXmlUtils.GetFloat(node, "vulnerable_parry_sub_time", 0.0f);
            DamageWeakAnimTime = HdXmlUtils.GetFloat(node, "damage_weak_anim_time", 0.0f);
            DamageStrongAnimTime = HdXmlUtils.GetFloat(node, "damage_strong_anim_time", 0.0f);
            DamageSideAnimTime = HdXmlUtils.GetFloat(node, "damage_side_snim_time", 0.0f);
            DamageIdleAnimTime = HdXmlUtils.GetFloat(node, "damage_idle_anim_time", 0.0f);
            DamageBlockAnimTime = HdXmlUtils.GetFloat(node, "damage_block_anim_time", 0.0f);
            DamageParryIdleAnimTime = HdXmlUtils.GetFloat(node, "damage_parry_idle_anim_time", 0.0f);

            _animDamageWeakLeft = HdXmlUtils.GetString(node, "anim_damage_weak_left", string.Empty);
            _animDamageWeakRight = HdXmlUtils.GetString(node, "anim_damage_weak_right", string.Empty);
            _animDamageWeakUp = HdXmlUtils.GetString(node, "anim_damage_weak_up", string.Empty);
            _animDamageWeakDown = HdXmlUtils.GetString(node, "anim_damage_weak_down", string.Empty);
            _animDamageStrongLeft = HdXmlUtils.GetString(node, "anim_damage_strong_left", string.Empty);
            _animDamageStrongRight = HdXmlUtils.GetString(node, "anim_damage_strong_right", string.Empty);
            _animDamageStrongUp = HdXmlUtils.GetString(node, "anim_damage_strong_up", string.Empty);
            _animDamageStrongDown = HdXmlUtils.GetString(node, "anim_damage_strongDown", string.Empty);
            _animDamageSideLeft = HdXmlUtils.GetString(node, "anim_damage_side_left", string.Empty);
            _animDamageSideRight = HdXmlUtils.GetString(node, "anim_damage_side_right", string.Empty);
            _animDamageIdle = HdXmlUtils.GetString(node, "anim_damage_idle", string.Empty);
            _animDamageBlock = HdXmlUtils.GetString(node, "anim_damage_block", string.Empty);
            _animDamageParryIdle = HdXmlUtils.GetString(node, "anim_damage_parry_idle", string.Empty);

            // Four blood texture paths. Each one is loaded only when its property is read.
            _bloodTexture0 = HdXmlUtils.GetString(node, "blood_texture_0", string.Empty);
            _bloodTexture1 = HdXmlUtils.GetString(node, "blood_texture_1", string.Empty);
            _bloodTexture2 = HdXmlUtils.GetString(node, "blood_texture_2", string.Empty);
            _bloodTexture3 = HdXmlUtils.GetString(node, "blood_texture_3", string.Empty);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string AnimDamageWeakLeft { get { return _animDamageWeakLeft; } }
        public string AnimDamageWeakRight { get { return _animDamageWeakRight; } }
        public string AnimDamageWeakUp { get { return _animDamageWeakUp; } }
        public string AnimDamageWeakDown { get { return _animDamageWeakDown; } }
        public string AnimDamageStrongLeft { get { return _animDamageStrongLeft; } }
        public string AnimDamageStrongRight { get { return _animDamageStrongRight; } }
        public string AnimDamageStrongUp { get { return _animDamageStrongUp; } }
        public string AnimDamageStrongDown { get { return _animDamageStrongDown; } }
        public string AnimDamageSideLeft { get { return _animDamageSideLeft; } }
        public string AnimDamageSideRight { get { return _animDamageSideRight; } }
        public string AnimDamageIdle { get { return _animDamageIdle; } }
        public string AnimDamageBlock { get { return _animDamageBlock; } }
        public string AnimDamageParryIdle { get { return _animDamageParryIdle; } }

        /// <summary>
        /// Like the attack textures, each read loads again, and a non-texture result comes back as
        /// null.
        /// </summary>
        public Texture2D BloodTexture0 { get { return HdResources.Load(_bloodTexture0) as Texture2D; } }
        public Texture2D BloodTexture1 { get { return HdResources.Load(_bloodTexture1) as Texture2D; } }
        public Texture2D BloodTexture2 { get { return HdResources.Load(_bloodTexture2) as Texture2D; } }
        public Texture2D BloodTexture3 { get { return HdResources.Load(_bloodTexture3) as Texture2D; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state dead parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateDeadData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file  
        public List<float> AnimDeadTimes;
        private string[] _animsDeadIds;
        public List<string> _animsDead;
        public string _bloodPool;

        // Constructors
        public EnemyStateDeadData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // The anims child is required; a missing one throws NullReferenceException. Clip names
            // are kept in document order with InnerXml, as in the second-chance list.
            _animsDead = new List<string>();
            XmlNode animNode = node["anims"];
            for (XmlNode childNode = animNode.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                _animsDead.Add(childNode.InnerXml);
            }

            // The times child is also required. Its entries fill a list separate from the clip
            // list, and nothing here compares the two lengths.
            XmlNode timesNode = node["times"];
            AnimDeadTimes = new List<float>();
            for (XmlNode childNode = timesNode.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                // Parsing uses the invariant culture, so "1.5" reads as 1.5 on any device locale.
                // Text that is not a number, such as "abc", throws FormatException and aborts the
                // whole style load.
                AnimDeadTimes.Add( float.Parse( childNode.InnerXml, CultureInfo.InvariantCulture ));
            }

            // This is a resource path. It is only loaded when BloodPool is read.
            _bloodPool = HdXmlUtils.GetString(node, "blood_pool", string.Empty);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public List<string> AnimsDead { get { return _animsDead; } }

        /// <summary>
        /// Loads on each read; the cast gives null when the loaded object is not a GameObject.
        /// </summary>
        public GameObject BloodPool { get { return HdResources.Load(_bloodPool) as GameObject; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy state victory parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateVictoryData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public float AnimIdleTime;
        public float AnimVictoryTime;
        public string _animVictory;
        public string _idleAnim;

        // Constructor
        public EnemyStateVictoryData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            _animVictory = HdXmlUtils.GetString(node, "anim_victory", string.Empty);
            // The idle clip for the victory state is read from anim_idle. This is separate from
            // the idle state's own anim_idle, because it comes from the victory_data node.
            _idleAnim = HdXmlUtils.GetString(node, "anim_idle", string.Empty);
            AnimVictoryTime = HdXmlUtils.GetFloat(node, "anim_victory_time", 0.0f);
            AnimIdleTime = HdXmlUtils.GetFloat(node, "anim_idle_time", 0.0f);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string AnimVictory { get { return _animVictory; } }
        public string IdleAnim { get { return _idleAnim; } }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy cross fade parameteres defined in DataBase
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyStateCrossFadeData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        public float IdleToAttackTime;
        public float IdleToBlockTime;
        public float AttackToIdleTime;
        public float AttackStanceInToAttackTime;
        public float AttackToVulnerableBlock;
        public float AttackToBlock;
        public float MiddleAttackBlendPercentage;
        public float LastAttackBlendPercentage;
        public float AttackParryPercentage;
        public float BlockToAttackTime;
        public float BlockIdleToBlockStanceOutTime;
        public float BlockDamageTime;
        public float VulnerableToIdleTime;
        public float VulnerableToBlockTime;
        public float VulnerableDamageTime;
        public float VulnerableDamageCancelTime;
        public float VulnerableDamageToStun;

        // Constructor
        public EnemyStateCrossFadeData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // Every cross-fade value falls back to 0 when its attribute is missing. None of them
            // is checked or clamped here.
            IdleToAttackTime = HdXmlUtils.GetFloat(node, "idle_to_attack_time", 0.0f);
            // The attribute name is matched exactly as written, including the capital B, because
            // XML attribute names are case-sensitive.
            IdleToBlockTime = HdXmlUtils.GetFloat(node, "idle_to_Block_time", 0.0f);
            AttackToIdleTime = HdXmlUtils.GetFloat(node, "attack_to_idle_time", 0.0f);
            AttackStanceInToAttackTime = HdXmlUtils.GetFloat(node, "attack_stance_in_to_attack_time", 0.0f);
            AttackToVulnerableBlock = HdXmlUtils.GetFloat(node, "attack_to_vulnerable_block", 0.0f);
            AttackToBlock = HdXmlUtils.GetFloat(node, "attack_to_block", 0.0f);
            MiddleAttackBlendPercentage = HdXmlUtils.GetFloat(node, "middle_attack_blend_percentage", 0.0f);
            LastAttackBlendPercentage = HdXmlUtils.GetFloat(node, "last_attack_blend_percentage", 0.0f);
            AttackParryPercentage = HdXmlUtils.GetFloat(node, "attack_parry_percentage", 0.0f);
            BlockToAttackTime = HdXmlUtils.GetFloat(node, "block_to_attack_time", 0.0f);
            BlockIdleToBlockStanceOutTime = HdXmlUtils.GetFloat(node, "block_idle_to_block_stance_out_time", 0.0f);
            BlockDamageTime = HdXmlUtils.GetFloat(node, "block_damage_time", 0.0f);
            VulnerableToIdleTime = HdXmlUtils.GetFloat(node, "vulnerable_to_idle_time", 0.0f);
            VulnerableToBlockTime = HdXmlUtils.GetFloat(node, "vulnerable_to_block_time", 0.0f);
            VulnerableDamageTime = HdXmlUtils.GetFloat(node, "vulnerable_damage_time", 0.0f);
            VulnerableDamageCancelTime = HdXmlUtils.GetFloat(node, "vulnerable_damage_cancel_time", 0.0f);
            VulnerableDamageToStun = HdXmlUtils.GetFloat(node, "vulnerable_damage_to_stun", 0.0f);
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    // Class that expose Enemy cinematic parameteres defined in DataBase.
    // Not to be confused with BossCinematicsData
    /////////////////////////////////////////////////////////////////////////////
    public class EnemyCinematicsData
    {
        // Instance attributes
        public EnemyFightStyleData mStyle;

        // Attributes as defined in the XML file
        private string mBattleIntro;
        private float mBattleIntroTime;

        private string mIntroCinematicIdle;
        private float mIntroCinematicIdleTime;

        private string mBattleTaunt;
        private float mBattleTauntTime;

        private string mCinematicIdle;
        private float mCinematicIdleTime;

        private string mIntroSFX;
        private string mTauntSFX;

        // Constructor
        public EnemyCinematicsData(XmlNode node, EnemyFightStyleData style)
        {
            mStyle = style;

            // Unlike the state classes, cinematics fall back to fixed clip names and times when an
            // attribute is missing: BattleIntro for 2.0, Idle for 2.67, Taunt01 for 2.0, and Idle
            // for 2.67.
            mBattleIntro = HdXmlUtils.GetString(node, "battle_intro", "BattleIntro");
            mBattleIntroTime = HdXmlUtils.GetFloat(node, "battle_intro_time", 2.0f);

            mIntroCinematicIdle = HdXmlUtils.GetString(node, "cinematic_intro_idle", "Idle");
            mIntroCinematicIdleTime = HdXmlUtils.GetFloat(node, "cinematic_intro_idle_time", 2.67f);

            mBattleTaunt = HdXmlUtils.GetString(node, "battle_taunt", "Taunt01");
            mBattleTauntTime = HdXmlUtils.GetFloat(node, "battle_taunt_time", 2.0f);

            mCinematicIdle = HdXmlUtils.GetString(node, "cinematic_idle", "Idle");
            mCinematicIdleTime = HdXmlUtils.GetFloat(node, "cinematic_idle_time", 2.67f);

            // Sound effect names fall back to an empty string, so callers can test for empty
            // before playing one.
            mIntroSFX = HdXmlUtils.GetString(node, "sfx_intro", string.Empty);
            mTauntSFX = HdXmlUtils.GetString(node, "sfx_taunt", string.Empty);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string SFXIntro { get { return mIntroSFX; } }
        public string SFXTaunt { get { return mTauntSFX; } }
        public string BattleIntro { get { return mBattleIntro; } }
        public float BattleIntroTime { get { return mBattleIntroTime; } }
        public string IntroCinematicIdle { get { return mIntroCinematicIdle; } }
        public float IntroCinematicIdleTime { get { return mIntroCinematicIdleTime; } }
        public string BattleTaunt { get { return mBattleTaunt; } }
        public float BattleTauntTime { get { return mBattleTauntTime; } }
        public string CinematicIdle { get { return mCinematicIdle; } }
        public float CinematicIdleTime { get { return mCinematicIdleTime; } }
    }

    ////////////////////////////////////////////////////////////////////////////
    // Class that expose wraith tag in data defined in DataBase
    ////////////////////////////////////////////////////////////////////////////
    public class TagInData
    {
        /// <summary>
        /// Public field also exposed as TagInAnim. A missing tag_in_anim gives an empty string.
        /// </summary>
        public string mAnimName;
        public float mAnimTime;

        // Constructor
        public TagInData(XmlNode node)
        {
            mAnimName = HdXmlUtils.GetString(node, "tag_in_anim", string.Empty);
            // Falls back to 0.1 rather than 0, so a missing tag_in_time still gives a short
            // non-zero duration.
            mAnimTime = HdXmlUtils.GetFloat(node, "tag_in_time", 0.1f);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string TagInAnim { get { return mAnimName; } }
        public float TagInTime { get { return mAnimTime; } }
    }

    ////////////////////////////////////////////////////////////////////////////
    // Class that expose wraith tag out data defined in DataBase
    ////////////////////////////////////////////////////////////////////////////
    public class TagOutData
    {
        public string mAnimName;
        public float mAnimTime;

        // Constructor
        public TagOutData(XmlNode node)
        {
            mAnimName = HdXmlUtils.GetString(node, "tag_out_anim", string.Empty);
            // Mirrors TagInData, with the same 0.1 fallback for a missing tag_out_time.
            mAnimTime = HdXmlUtils.GetFloat(node, "tag_out_time", 0.1f);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Accessors of properties
        /////////////////////////////////////////////////////////////////////////////
        public string TagOutAnim { get { return mAnimName; } }
        public float TagOutTime { get { return mAnimTime; } }
    }
    /// <summary>
    /// One step of a combo: a clip name, the damage it deals, its timings, and a list of object
    /// spawn times read from an optional child list.
    /// </summary>
    public class ComboAnimAndDamgeData
    {
        public string AnimName;
        public int Damage;
        public float AnimTime;
        public List<float> ObjectSpawnTime;
        public float SoundTime;

        public float DamageTime;

        public bool PlaySound;

        public ComboAnimAndDamgeData(XmlNode node)
        {
            AnimName = HdXmlUtils.GetString(node, "animation", string.Empty);
            // Damage is read as an int that falls back to 0; the timings that follow fall back to
            // 0.0.
            Damage = HdXmlUtils.GetInt(node, "damage", 0);
            AnimTime = HdXmlUtils.GetFloat(node, "anim_time", 0.0f);
            SoundTime = HdXmlUtils.GetFloat(node, "sound_time", 0.0f);
            DamageTime = HdXmlUtils.GetFloat(node, "damage_time", 0.0f);
            ObjectSpawnTime = new List<float>();
            // The spawn list is optional. Without the spawn_object_time child, ObjectSpawnTime
            // stays an empty list rather than null.
            if (node["spawn_object_time"] != null)
            {
                for (XmlNode childNode = node["spawn_object_time"].FirstChild; childNode != null; childNode = childNode.NextSibling)
                {
                    float time;
                    // The TryParse result is ignored. A child that fails to parse sets time to 0
                    // and is still added, so children reading 0.25 and x give the list 0.25, 0.
                    float.TryParse(childNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out time);
                    ObjectSpawnTime.Add(time);
                }
            }
            // Sound playback is off unless play_sound is present and set.
            PlaySound = HdXmlUtils.GetBool(node, "play_sound", false);
        }
    }
    /// <summary>
    /// A named combo made of an ordered list of steps.
    /// </summary>
    public class ComboData
    {
        public string Name;
        public List<ComboAnimAndDamgeData> AnimationList;

        public ComboData(XmlNode node)
        {
            Name = HdXmlUtils.GetString(node, "name", string.Empty);

            AnimationList = new List<ComboAnimAndDamgeData>();
            // A missing animations child leaves AnimationList empty, not null.
            if (node["animations"] != null)
            {
                for (XmlNode childNode = node["animations"].FirstChild; childNode != null; childNode = childNode.NextSibling)
                {
                    // Every child node becomes a step, whatever its element name, and steps keep
                    // document order.
                    ComboAnimAndDamgeData comboAnimAndDamgeData = new ComboAnimAndDamgeData(childNode);
                    AnimationList.Add(comboAnimAndDamgeData);
                }
            }
        }
    }
}
