/*
 * Reads one hero fighting style's combat settings from an XML node into a set of nested data
 * objects, and for bundle-based builds starts an asynchronous load of that style's generic
 * animation bundle. The constructor is the only place that reads XML: it takes the style name and
 * two file prefixes from the root, then passes each named child of "combat_data" to the matching
 * nested class, which reads its own values. The style and prefixes are shared state: they build
 * the bundle name, the bundle handle name and every clip path returned by the path helpers.
 * Destroy releases the bundle handle. The damage-level flag array is handed out live and reset by
 * ClearDamageLevels.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PlayerCombatData
{
    /// <summary>
    /// Reads the node in a fixed order: names and prefixes first, then every sub-section, then the
    /// cinematics list, and only then the bundle request. Both "combat_data" and its "cinematics"
    /// child must exist. Otherwise a NullReferenceException is thrown before the bundle request is
    /// made, and no object is built.
    /// </summary>
    public PlayerCombatData(XmlNode node)
    {
        // The style name feeds the handle name, the lower-cased bundle name and the folder in
        // GetAnimClipPath. When the node gives no "name", "WeaponAndShield" is passed as the
        // fallback argument.
        this.mStyle = HdXmlUtils.GetString(node, "name", "WeaponAndShield");
        this.mFilePrefix = HdXmlUtils.GetString(node, "file_prefix", string.Empty);
        this.mCameraFilePrefix = HdXmlUtils.GetString(node, "camera_file_prefix", string.Empty);
        // The handle is named after the style as given, without lower-casing. For example, style
        // "WeaponAndShield" gives "Hero.WeaponAndShield". It is created even when no bundle load
        // follows, so Destroy always has a handle to release.
        this.mBundleHandle = new BundleHandle(string.Format("Hero.{0}", this.mStyle));
        // The XmlNode indexer returns the first child element with that name, or null. A missing
        // "combat_data" therefore throws on the next line.
        XmlNode node2 = node["combat_data"];
        // Each sub-section constructor receives its own child element, or null when that element
        // is absent. The nested classes do not check for null themselves, except AttackData for
        // its optional "blood_textures".
        this._attack = new PlayerCombatData.AttackData(node2["attack_data"]);
        this._block = new PlayerCombatData.BlockData(node2["block_data"]);
        this._dodge = new PlayerCombatData.DodgeData(node2["dodge_data"]);
        this._idle = new PlayerCombatData.IdleData(node2["idle_data"]);
        this.mStoreAnimData = new PlayerCombatData.StoreAnimData(node2["store_anim_data"]);
        this.mTagInData = new PlayerCombatData.TagInData(node2["tag_in_data"]);
        this.mTagOutData = new PlayerCombatData.TagOutData(node2["tag_out_data"]);
        this._recoverFromDead = new PlayerCombatData.RecoverFromDeadData(node2["recover_from_dead_data"]);
        this._damage = new PlayerCombatData.DamageData(node2["damage_data"]);
        this._dead = new PlayerCombatData.DeadData(node2["dead_data"]);
        this._victory = new PlayerCombatData.VictoryData(node2["victory_data"]);
        // The single intro and each entry of the cinematics list share the CinematicsData shape.
        this._intro = new PlayerCombatData.CinematicsData(node2["intro"]);
        this.mVulnerableData = new PlayerCombatData.VulnerableData(node2["vulnerable_data"]);
        XmlNode xmlNode = node2["cinematics"];
        this._cinematics = new List<PlayerCombatData.CinematicsData>();
        // Walks every child node of "cinematics" in document order, not only elements. Each node
        // becomes one entry. An empty "cinematics" element gives an empty list, not null.
        for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
        {
            this._cinematics.Add(new PlayerCombatData.CinematicsData(xmlNode2));
        }
        // When bundles are not used, no load is requested and OnBundleLoaded is never registered
        // here. The clip path helpers work the same either way.
        if (BundleManager.Instance.LoadAssetsFromBundles)
        {
            // The bundle name uses the lower-cased style. For example, "WeaponAndShield" becomes
            // "animations_hero_generic_weaponandshield".
            string bundleName = string.Format("animations_hero_generic_{0}", this.mStyle.ToLower());
            BundleManager.Instance.LoadBundleAsync(bundleName, new BundleManager.LoadBundleCallback(this.OnBundleLoaded), this.mBundleHandle, BundleJob.AssetType.Anim);
        }
        // Fifteen flags, all false on creation because bool defaults to false. They are set by
        // callers through DamageLevels and reset by ClearDamageLevels.
        this.mDamageLevels = new bool[15];
    }
    public string GetVictoryCameraAnimPath(string clipName)
    {
        string result = string.Format("BundleData/Animations/Camera/Victory/{0}@{1}", this.mCameraFilePrefix, clipName);
        return result;
    }
    /// <summary>
    /// Builds the path from style folder, file prefix and clip name. For example, style
    /// "WeaponAndShield", prefix "hero" and clip "idle" give
    /// "BundleData/Animations/Hero/Generic/WeaponAndShield/hero@idle". The style keeps its original
    /// case here, unlike the bundle name.
    /// </summary>
    public string GetAnimClipPath(string clipName)
    {
        string result = string.Format("BundleData/Animations/Hero/Generic/{0}/{1}@{2}", this.mStyle, this.mFilePrefix, clipName);
        return result;
    }
    /// <summary>
    /// Releases the handle created in the constructor. The handle is never cleared afterwards, so a
    /// second call reaches Release again.
    /// </summary>
    public void Destroy()
    {
        if (this.mBundleHandle != null)
        {
            this.mBundleHandle.Release();
        }
    }
    /// <summary>
    /// Sets every entry of the shared flag array back to false in place. Anyone holding the array
    /// from DamageLevels sees the reset.
    /// </summary>
    public void ClearDamageLevels()
    {
        for (int i = 0; i < this.mDamageLevels.Length; i++)
        {
            this.mDamageLevels[i] = false;
        }
    }
    /// <summary>
    /// Registered as the bundle-load completion callback. It takes no action, so nothing in this
    /// class waits for or depends on the load finishing.
    /// </summary>
    private void OnBundleLoaded(string bundleName)
    {
    }
    public string FilePrefix
    {
        get
        {
            return this.mFilePrefix;
        }
    }
    public string Style
    {
        get
        {
            return this.mStyle;
        }
    }
    /// <summary>
    /// Returns the stored array itself, not a copy. Writes by a caller change the state that
    /// ClearDamageLevels resets.
    /// </summary>
    public bool[] DamageLevels
    {
        get
        {
            return this.mDamageLevels;
        }
    }
    public PlayerCombatData.AttackData Attack
    {
        get
        {
            return this._attack;
        }
    }
    public PlayerCombatData.BlockData Block
    {
        get
        {
            return this._block;
        }
    }
    public PlayerCombatData.DodgeData Dodge
    {
        get
        {
            return this._dodge;
        }
    }
    public PlayerCombatData.IdleData Idle
    {
        get
        {
            return this._idle;
        }
    }
    public PlayerCombatData.RecoverFromDeadData RecoverFromDead
    {
        get
        {
            return this._recoverFromDead;
        }
    }
    public PlayerCombatData.DamageData Damage
    {
        get
        {
            return this._damage;
        }
    }
    public PlayerCombatData.DeadData Dead
    {
        get
        {
            return this._dead;
        }
    }
    public PlayerCombatData.VictoryData Victory
    {
        get
        {
            return this._victory;
        }
    }
    public PlayerCombatData.CinematicsData Intro
    {
        get
        {
            return this._intro;
        }
    }
    public PlayerCombatData.TagInData TagIn
    {
        get
        {
            return this.mTagInData;
        }
    }
    public PlayerCombatData.TagOutData TagOut
    {
        get
        {
            return this.mTagOutData;
        }
    }
    public PlayerCombatData.StoreAnimData StoreAnims
    {
        get
        {
            return this.mStoreAnimData;
        }
    }
    /// <summary>
    /// List.ToArray builds a new array on every call. Changing the returned array never alters the
    /// stored list, and each access allocates.
    /// </summary>
    public PlayerCombatData.CinematicsData[] Cinematics
    {
        get
        {
            return this._cinematics.ToArray();
        }
    }
    public PlayerCombatData.VulnerableData PlayerVulnerableData
    {
        get
        {
            return this.mVulnerableData;
        }
    }
    private PlayerCombatData.AttackData _attack;
    private PlayerCombatData.BlockData _block;
    private PlayerCombatData.DodgeData _dodge;
    private PlayerCombatData.IdleData _idle;
    private PlayerCombatData.RecoverFromDeadData _recoverFromDead;
    private PlayerCombatData.DamageData _damage;
    private PlayerCombatData.DeadData _dead;
    private PlayerCombatData.VictoryData _victory;
    private PlayerCombatData.CinematicsData _intro;
    private PlayerCombatData.TagInData mTagInData;
    private PlayerCombatData.TagOutData mTagOutData;
    private PlayerCombatData.StoreAnimData mStoreAnimData;
    private PlayerCombatData.VulnerableData mVulnerableData;
    /// <summary>
    /// Filled once in the constructor, in document order. It is exposed only through the copying
    /// Cinematics property.
    /// </summary>
    private List<PlayerCombatData.CinematicsData> _cinematics;
    /// <summary>
    /// Created for every instance and released only through Destroy.
    /// </summary>
    private BundleHandle mBundleHandle;
    private string mStyle;
    private string mFilePrefix;
    private string mCameraFilePrefix;
    /// <summary>
    /// Fixed at fifteen entries by the constructor, and never resized.
    /// </summary>
    private bool[] mDamageLevels;

    /// <summary>
    /// Turns each child node's inner text into a direction value, keeping document order. The list
    /// is public, so it can also be edited directly.
    /// </summary>
    public class AttackSequences
    {
        public AttackSequences(XmlNode node)
        {
            this._directions = new List<CombatEnums.Direction>();
            for (XmlNode xmlNode = node.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
            {
                CombatEnums.Direction item;
                // The parse result is not consulted. Every child adds exactly one entry, holding
                // whatever the out parameter was set to by the call.
                HdUtils.stringToEnum<CombatEnums.Direction>(xmlNode.InnerXml, out item);
                this._directions.Add(item);
            }
        }
        public CombatEnums.Direction[] Directions
        {
            get
            {
                // Returns a fresh copy on each read. Edits to the array do not reach _directions.
                return this._directions.ToArray();
            }
        }
        public List<CombatEnums.Direction> _directions;
    }

    /// <summary>
    /// A plain holder with no XML constructor. Its four values are filled by whoever creates it.
    /// </summary>
    public class RangeAttackAnimData
    {
        public string anim;
        public float animTime;
        public float shootTime;
        public float applyDamageTime;
    }

    /// <summary>
    /// Reads the first and regular attack settings, the stance-out clip and its timing, the link
    /// timeout and a list of blood texture names. All values stay editable through public fields.
    /// </summary>
    public class AttackData
    {
        public AttackData(XmlNode node)
        {
            this._firstAttack = new PlayerRegularAttackData(node["first_attack"]);
            this._regularAttack = new PlayerRegularAttackData(node["regular_attack"]);
            this._attackStanceOutAnim = HdXmlUtils.GetString(node, "attack_stance_out_anim", string.Empty);
            this._attackStanceOutTime = HdXmlUtils.GetFloat(node, "attack_stance_out_time", 0f);
            this._attackLinkTimeOut = HdXmlUtils.GetFloat(node, "attack_link_time_out", 0f);
            this._bloodTexture = new List<string>();
            // "blood_textures" is optional. When it is absent the list stays empty rather than
            // null, so BloodTexture returns an empty array.
            XmlNode xmlNode = node["blood_textures"];
            if (xmlNode != null)
            {
                for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
                {
                    // Stores each child's InnerXml unchanged as a name. A child that itself holds
                    // markup would keep that markup in the string.
                    this._bloodTexture.Add(xmlNode2.InnerXml);
                }
            }
        }
        public PlayerRegularAttackData FirstAttack
        {
            get
            {
                return this._firstAttack;
            }
        }
        public PlayerRegularAttackData RegularAttack
        {
            get
            {
                return this._regularAttack;
            }
        }
        public string AttackStanceOutAnim
        {
            get
            {
                return this._attackStanceOutAnim;
            }
        }
        public float AttackStanceOutTime
        {
            get
            {
                return this._attackStanceOutTime;
            }
        }
        public float AttackLinkTimeOut
        {
            get
            {
                return this._attackLinkTimeOut;
            }
        }
        /// <summary>
        /// Copies the list on each access. Edits to the returned array are not stored.
        /// </summary>
        public string[] BloodTexture
        {
            get
            {
                return this._bloodTexture.ToArray();
            }
        }
        public PlayerRegularAttackData _firstAttack;
        public PlayerRegularAttackData _regularAttack;
        public string _attackStanceOutAnim;
        public float _attackStanceOutTime = 1f;
        public float _attackLinkTimeOut;
        public List<string> _bloodTexture;
    }

    /// <summary>
    /// Holds the four block clip names with one time value each. It also holds the tolerances
    /// before and after blocking, a minimum block time and the time at which a block may override
    /// an attack. Each missing string falls back to an empty string, and each missing float to 0.
    /// </summary>
    public class BlockData
    {
        public BlockData(XmlNode node)
        {
            this._blockInAnim = HdXmlUtils.GetString(node, "block_in_anim", string.Empty);
            this._blockOutAnim = HdXmlUtils.GetString(node, "block_out_anim", string.Empty);
            this._blockIdleAnim = HdXmlUtils.GetString(node, "block_idle_anim", string.Empty);
            this._blockDamageAnim = HdXmlUtils.GetString(node, "block_damage_anim", string.Empty);
            this._blockInTime = HdXmlUtils.GetFloat(node, "block_in_time", 0f);
            this._blockOutTime = HdXmlUtils.GetFloat(node, "block_out_time", 0f);
            this._blockIdleTime = HdXmlUtils.GetFloat(node, "block_idle_time", 0f);
            this._blockDamageTime = HdXmlUtils.GetFloat(node, "block_damage_time", 0f);
            this._blockInTolerance = HdXmlUtils.GetFloat(node, "block_in_tolerance", 0f);
            this._blockOutTolerance = HdXmlUtils.GetFloat(node, "block_out_tolerance", 0f);
            this._blockMinTime = HdXmlUtils.GetFloat(node, "block_min_time", 0f);
            this._timeToOverrideAttack = HdXmlUtils.GetFloat(node, "time_to_override_attack", 0f);
        }
        public string BlockInAnim
        {
            get
            {
                return this._blockInAnim;
            }
        }
        public string BlockOutAnim
        {
            get
            {
                return this._blockOutAnim;
            }
        }
        public string BlockIdleAnim
        {
            get
            {
                return this._blockIdleAnim;
            }
        }
        public string BlockDamageAnim
        {
            get
            {
                return this._blockDamageAnim;
            }
        }
        public float BlockInTime
        {
            get
            {
                return this._blockInTime;
            }
        }
        public float BlockOutTime
        {
            get
            {
                return this._blockOutTime;
            }
        }
        public float BlockIdleTime
        {
            get
            {
                return this._blockIdleTime;
            }
        }
        public float BlockDamageTime
        {
            get
            {
                return this._blockDamageTime;
            }
        }
        public float BlockInTolerance
        {
            get
            {
                return this._blockInTolerance;
            }
        }
        public float BlockOutTolerance
        {
            get
            {
                return this._blockOutTolerance;
            }
        }
        public float BlockMinTime
        {
            get
            {
                return this._blockMinTime;
            }
        }
        public float TimeToOverrideAttack
        {
            get
            {
                return this._timeToOverrideAttack;
            }
        }
        public string _blockInAnim;
        public string _blockOutAnim;
        public string _blockIdleAnim;
        public string _blockDamageAnim;
        public float _blockInTime;
        public float _blockOutTime;
        public float _blockIdleTime;
        public float _blockDamageTime;
        public float _blockInTolerance;
        public float _blockOutTolerance;
        public float _blockMinTime;
        public float _timeToOverrideAttack;
    }

    /// <summary>
    /// Holds eight dodge clip names: short and wide, left and right, each with an in and an out
    /// clip. All directions share one set of in, out, hold, override and tolerance times. Missing
    /// names fall back to an empty string, and missing times to 0.
    /// </summary>
    public class DodgeData
    {
        public DodgeData(XmlNode node)
        {
            this._dodgeShortLeftInAnim = HdXmlUtils.GetString(node, "dodge_short_left_in_anim", string.Empty);
            this._dodgeShortLeftOutAnim = HdXmlUtils.GetString(node, "dodge_short_left_out_anim", string.Empty);
            this._dodgeWideLeftInAnim = HdXmlUtils.GetString(node, "dodge_wide_left_in_anim", string.Empty);
            this._dodgeWideLeftOutAnim = HdXmlUtils.GetString(node, "dodge_wide_left_out_anim", string.Empty);
            this._dodgeShortRightInAnim = HdXmlUtils.GetString(node, "dodge_short_right_in_anim", string.Empty);
            this._dodgeShortRightOutAnim = HdXmlUtils.GetString(node, "dodge_short_right_out_anim", string.Empty);
            this._dodgeWideRightInAnim = HdXmlUtils.GetString(node, "dodge_wide_right_in_anim", string.Empty);
            this._dodgeWideRightOutAnim = HdXmlUtils.GetString(node, "dodge_wide_right_out_anim", string.Empty);
            this._dodgeInTime = HdXmlUtils.GetFloat(node, "dodge_in_time", 0f);
            this._dodgeOutTime = HdXmlUtils.GetFloat(node, "dodge_out_time", 0f);
            this._dodgeHoldMinTime = HdXmlUtils.GetFloat(node, "dodge_hold_min_time", 0f);
            this._dodgeHoldMaxTime = HdXmlUtils.GetFloat(node, "dodge_hold_max_time", 0f);
            this._dodgeOverrideTime = HdXmlUtils.GetFloat(node, "dodge_override_time", 0f);
            this._dodgeInTolerance = HdXmlUtils.GetFloat(node, "dodge_in_tolerance", 0f);
            this._dodgeOutTolerance = HdXmlUtils.GetFloat(node, "dodge_out_tolerance", 0f);
        }
        public string DodgeShortLeftInAnim
        {
            get
            {
                return this._dodgeShortLeftInAnim;
            }
        }
        public string DodgeShortLeftOutAnim
        {
            get
            {
                return this._dodgeShortLeftOutAnim;
            }
        }
        public string DodgeShortRightInAnim
        {
            get
            {
                return this._dodgeShortRightInAnim;
            }
        }
        public string DodgeShortRightOutAnim
        {
            get
            {
                return this._dodgeShortRightOutAnim;
            }
        }
        public string DodgeWideLeftInAnim
        {
            get
            {
                return this._dodgeWideLeftInAnim;
            }
        }
        public string DodgeWideLeftOutAnim
        {
            get
            {
                return this._dodgeWideLeftOutAnim;
            }
        }
        public string DodgeWideRightInAnim
        {
            get
            {
                return this._dodgeWideRightInAnim;
            }
        }
        public string DodgeWideRightOutAnim
        {
            get
            {
                return this._dodgeWideRightOutAnim;
            }
        }
        public float DodgeInTime
        {
            get
            {
                return this._dodgeInTime;
            }
        }
        public float DodgeOutTime
        {
            get
            {
                return this._dodgeOutTime;
            }
        }
        public float DodgeHoldMinTime
        {
            get
            {
                return this._dodgeHoldMinTime;
            }
        }
        public float DodgeHoldMaxTime
        {
            get
            {
                return this._dodgeHoldMaxTime;
            }
        }
        public float DodgeOverrideTime
        {
            get
            {
                return this._dodgeOverrideTime;
            }
        }
        public float DodgeInTolerance
        {
            get
            {
                return this._dodgeInTolerance;
            }
        }
        public float DodgeOutTolerance
        {
            get
            {
                return this._dodgeOutTolerance;
            }
        }
        public string _dodgeShortLeftInAnim;
        public string _dodgeShortLeftOutAnim;
        public string _dodgeWideLeftInAnim;
        public string _dodgeWideLeftOutAnim;
        public string _dodgeShortRightInAnim;
        public string _dodgeShortRightOutAnim;
        public string _dodgeWideRightInAnim;
        public string _dodgeWideRightOutAnim;
        public float _dodgeInTime;
        public float _dodgeOutTime;
        public float _dodgeHoldMinTime;
        public float _dodgeHoldMaxTime;
        public float _dodgeOverrideTime;
        public float _dodgeInTolerance;
        public float _dodgeOutTolerance;
    }

    /// <summary>
    /// Each fallback clip name equals its own key. For example, a node without "armor_idle" yields
    /// "armor_idle", so these four names are never empty by fallback.
    /// </summary>
    public class StoreAnimData
    {
        public StoreAnimData(XmlNode node)
        {
            this.mArmorIdle = HdXmlUtils.GetString(node, "armor_idle", "armor_idle");
            this.mWeaponIdle = HdXmlUtils.GetString(node, "weapon_idle", "weapon_idle");
            this.mArmorToWeapon = HdXmlUtils.GetString(node, "armor_to_weapon", "armor_to_weapon");
            this.mWeaponToArmor = HdXmlUtils.GetString(node, "weapon_to_armor", "weapon_to_armor");
        }
        public string ArmorIdle
        {
            get
            {
                return this.mArmorIdle;
            }
        }
        public string WeaponIdle
        {
            get
            {
                return this.mWeaponIdle;
            }
        }
        public string ArmorToWeapon
        {
            get
            {
                return this.mArmorToWeapon;
            }
        }
        public string WeaponToArmor
        {
            get
            {
                return this.mWeaponToArmor;
            }
        }
        private string mArmorIdle;
        private string mWeaponIdle;
        private string mArmorToWeapon;
        private string mWeaponToArmor;
    }

    public class IdleData
    {
        /// <summary>
        /// Only two values, each with its own fallback: 0 for the time and an empty string for the
        /// clip name.
        /// </summary>
        public IdleData(XmlNode node)
        {
            this._idleTime = HdXmlUtils.GetFloat(node, "idle_time", 0f);
            this._idleAnim = HdXmlUtils.GetString(node, "idle_anim", string.Empty);
        }
        public string IdleAnim
        {
            get
            {
                return this._idleAnim;
            }
        }
        public float IdleTime
        {
            get
            {
                return this._idleTime;
            }
        }
        public float _idleTime;
        public string _idleAnim;
    }

    /// <summary>
    /// Without "tag_in_time" the time falls back to 0.1, not 0 like most timings here. The clip
    /// name falls back to an empty string.
    /// </summary>
    public class TagInData
    {
        public TagInData(XmlNode node)
        {
            this.mAnimName = HdXmlUtils.GetString(node, "tag_in_anim", string.Empty);
            this.mAnimTime = HdXmlUtils.GetFloat(node, "tag_in_time", 0.1f);
        }
        public string TagInAnim
        {
            get
            {
                return this.mAnimName;
            }
        }
        public float TagInTime
        {
            get
            {
                return this.mAnimTime;
            }
        }
        public string mAnimName;
        public float mAnimTime;
    }

    /// <summary>
    /// Mirrors TagInData with the "tag_out" keys and the same 0.1 time fallback.
    /// </summary>
    public class TagOutData
    {
        public TagOutData(XmlNode node)
        {
            this.mAnimName = HdXmlUtils.GetString(node, "tag_out_anim", string.Empty);
            this.mAnimTime = HdXmlUtils.GetFloat(node, "tag_out_time", 0.1f);
        }
        public string TagOutAnim
        {
            get
            {
                return this.mAnimName;
            }
        }
        public float TagOutTime
        {
            get
            {
                return this.mAnimTime;
            }
        }
        public string mAnimName;
        public float mAnimTime;
    }

    /// <summary>
    /// Holds the recovery clip, a camera name, a camera path and two stages of camera motion
    /// values: maximum velocity, acceleration and deceleration. Only the first stage also has a
    /// hold time. Every float falls back to 0 when absent.
    /// </summary>
    public class RecoverFromDeadData
    {
        public RecoverFromDeadData(XmlNode node)
        {
            this._recoverFromDeadAnim = HdXmlUtils.GetString(node, "recover_from_dead_anim", string.Empty);
            this.HoldCameraTimeStage1 = HdXmlUtils.GetFloat(node, "hold_camera_time_stage1", 0f);
            this.CameraMaxVelocityStage1 = HdXmlUtils.GetFloat(node, "camera_max_velocity_stage1", 0f);
            this.CameraAccelerationStage1 = HdXmlUtils.GetFloat(node, "camera_acceleration_stage1", 0f);
            this.CameraDecelerationStage1 = HdXmlUtils.GetFloat(node, "camera_deceleration_stage1", 0f);
            this.CameraMaxVelocityStage2 = HdXmlUtils.GetFloat(node, "camera_max_velocity_stage2", 0f);
            this.CameraAccelerationStage2 = HdXmlUtils.GetFloat(node, "camera_acceleration_stage2", 0f);
            this.CameraDecelerationStage2 = HdXmlUtils.GetFloat(node, "camera_deceleration_stage2", 0f);
            this._recoverFromDeadCamera = HdXmlUtils.GetString(node, "recover_from_dead_camera", string.Empty);
            this.CamPath = HdXmlUtils.GetString(node, "camera_path", string.Empty);
        }
        /// <summary>
        /// Set only in the constructor, since the setter is private. Unlike the other values here
        /// it has no public backing field.
        /// </summary>
        public string CamPath { get; private set; }
        public string RecoverFromDeadAnim
        {
            get
            {
                return this._recoverFromDeadAnim;
            }
        }
        public string _recoverFromDeadAnim;
        public float HoldCameraTimeStage1;
        public float CameraMaxVelocityStage1;
        public float CameraAccelerationStage1;
        public float CameraDecelerationStage1;
        public string _recoverFromDeadCamera;
        public float CameraMaxVelocityStage2;
        public float CameraAccelerationStage2;
        public float CameraDecelerationStage2;
    }

    /// <summary>
    /// Holds the weak and strong damage settings and four blood texture resource paths. The
    /// textures are resolved only when their properties are read.
    /// </summary>
    public class DamageData
    {
        public DamageData(XmlNode node)
        {
            this._damageWeak = new PlayerDamageData(node["weak"]);
            this._damageStrong = new PlayerDamageData(node["strong"]);
            this._bloodTexture0 = HdXmlUtils.GetString(node, "blood_texture_0", string.Empty);
            this._bloodTexture1 = HdXmlUtils.GetString(node, "blood_texture_1", string.Empty);
            this._bloodTexture2 = HdXmlUtils.GetString(node, "blood_texture_2", string.Empty);
            this._bloodTexture3 = HdXmlUtils.GetString(node, "blood_texture_3", string.Empty);
        }
        public PlayerDamageData DamageStrong
        {
            get
            {
                return this._damageStrong;
            }
        }
        public PlayerDamageData DamageWeak
        {
            get
            {
                return this._damageWeak;
            }
        }
        public Texture2D BloodTexture0
        {
            get
            {
                // Calls Resources.Load on every read, with no caching. The "as" cast yields null
                // when nothing is found at the path or the asset is not a Texture2D.
                return Resources.Load(this._bloodTexture0) as Texture2D;
            }
        }
        public Texture2D BloodTexture1
        {
            get
            {
                return Resources.Load(this._bloodTexture1) as Texture2D;
            }
        }
        public Texture2D BloodTexture2
        {
            get
            {
                return Resources.Load(this._bloodTexture2) as Texture2D;
            }
        }
        public Texture2D BloodTexture3
        {
            get
            {
                return Resources.Load(this._bloodTexture3) as Texture2D;
            }
        }
        public PlayerDamageData _damageWeak;
        public PlayerDamageData _damageStrong;
        public string _bloodTexture0;
        public string _bloodTexture1;
        public string _bloodTexture2;
        public string _bloodTexture3;
    }

    /// <summary>
    /// Reads death and defeat clips, the death time, a blood pool resource path and two ordered
    /// lists of stage data. Both "lost_stage_data" and "dead_stage_data" must be present, or the
    /// loops below throw.
    /// </summary>
    public class DeadData
    {
        public DeadData(XmlNode node)
        {
            this._deathTime = HdXmlUtils.GetFloat(node, "death_time", 0f);
            this._defeatInAnim = HdXmlUtils.GetString(node, "defeat_in_anim", string.Empty);
            this._defeatAnim = HdXmlUtils.GetString(node, "defeat_anim", string.Empty);
            this._deathAnim = HdXmlUtils.GetString(node, "death_anim", string.Empty);
            this._bloodPool = HdXmlUtils.GetString(node, "blood_pool", string.Empty);
            // Every child node, not only elements, becomes one lost-stage entry in document order.
            XmlNode xmlNode = node["lost_stage_data"];
            this._lostStageData = new List<PlayerLostStageData>();
            for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
            {
                this._lostStageData.Add(new PlayerLostStageData(xmlNode2));
            }
            // Built the same way as the lost-stage list, from the "dead_stage_data" children.
            XmlNode xmlNode3 = node["dead_stage_data"];
            this._deadStageData = new List<PlayerDeadStageData>();
            for (XmlNode xmlNode4 = xmlNode3.FirstChild; xmlNode4 != null; xmlNode4 = xmlNode4.NextSibling)
            {
                this._deadStageData.Add(new PlayerDeadStageData(xmlNode4));
            }
        }
        public string DefeatInAnim
        {
            get
            {
                return this._defeatInAnim;
            }
        }
        public string DefeatAnim
        {
            get
            {
                return this._defeatAnim;
            }
        }
        public string DeathAnim
        {
            get
            {
                return this._deathAnim;
            }
        }
        public float DeathTime
        {
            get
            {
                return this._deathTime;
            }
        }
        public GameObject BloodPool
        {
            get
            {
                // Loads the prefab on every read. The result is null when the path finds nothing
                // or the asset is not a GameObject.
                return Resources.Load(this._bloodPool) as GameObject;
            }
        }
        /// <summary>
        /// Both stage-list properties return new arrays, so callers cannot change the stored lists
        /// through them.
        /// </summary>
        public PlayerLostStageData[] LostStageData
        {
            get
            {
                return this._lostStageData.ToArray();
            }
        }
        public PlayerDeadStageData[] DeadStageData
        {
            get
            {
                return this._deadStageData.ToArray();
            }
        }
        public float _deathTime;
        public string _defeatInAnim;
        public string _defeatAnim;
        public string _deathAnim;
        public string _bloodPool;
        public List<PlayerLostStageData> _lostStageData;
        public List<PlayerDeadStageData> _deadStageData;
    }

    /// <summary>
    /// Without overrides, the victory clips fall back to "victoryMove" and "victoryIdle" and the
    /// window time to 5. The two camera clip names fall back to an empty string; they are meant to
    /// be passed to GetVictoryCameraAnimPath.
    /// </summary>
    public class VictoryData
    {
        public VictoryData(XmlNode node)
        {
            this.mVictoryInAnim = HdXmlUtils.GetString(node, "victory_in_anim", "victoryMove");
            this.mVictoryLoopAnim = HdXmlUtils.GetString(node, "victory_loop_anim", "victoryIdle");
            this.mVictoryCameraInAnim = HdXmlUtils.GetString(node, "victory_in_camera_anim", string.Empty);
            this.mVictoryCameraLoopAnim = HdXmlUtils.GetString(node, "victory_loop_camera_anim", string.Empty);
            this.mShowVictoryWindowTime = HdXmlUtils.GetFloat(node, "show_victory_window_time", 5f);
        }
        public string VictoryInAnim
        {
            get
            {
                return this.mVictoryInAnim;
            }
        }
        public string VictoryLoopAnim
        {
            get
            {
                return this.mVictoryLoopAnim;
            }
        }
        public string VictoryCameraInAnim
        {
            get
            {
                return this.mVictoryCameraInAnim;
            }
        }
        public string VictoryCameraLoopAnim
        {
            get
            {
                return this.mVictoryCameraLoopAnim;
            }
        }
        public float ShowVictoryWindowTime
        {
            get
            {
                return this.mShowVictoryWindowTime;
            }
        }
        private string mVictoryInAnim;
        private string mVictoryLoopAnim;
        private string mVictoryCameraInAnim;
        private string mVictoryCameraLoopAnim;
        private float mShowVictoryWindowTime = 5f;
    }

    /// <summary>
    /// Holds one clip and its time, plus the clip and time that follow it. Missing values fall back
    /// to an empty string and 0. Used both for the intro and for each entry of the cinematics list.
    /// </summary>
    public class CinematicsData
    {
        public CinematicsData(XmlNode node)
        {
            this._animTime = HdXmlUtils.GetFloat(node, "anim_time", 0f);
            this._anim = HdXmlUtils.GetString(node, "anim", string.Empty);
            this._afterCinematicsAnimTime = HdXmlUtils.GetFloat(node, "after_cinematics_anim_time", 0f);
            this._afterCinematicsAnim = HdXmlUtils.GetString(node, "after_cinematics_anim", string.Empty);
        }
        public float AnimTime
        {
            get
            {
                return this._animTime;
            }
        }
        public string Anim
        {
            get
            {
                return this._anim;
            }
        }
        public float AfterCinematicsAnimTime
        {
            get
            {
                return this._afterCinematicsAnimTime;
            }
        }
        public string AfterCinematicsAnim
        {
            get
            {
                return this._afterCinematicsAnim;
            }
        }
        public float _animTime;
        public string _anim;
        public float _afterCinematicsAnimTime;
        public string _afterCinematicsAnim;
    }

    /// <summary>
    /// Holds a single clip name under the key "anim", with an empty-string fallback. It has no
    /// timing value, unlike most sections.
    /// </summary>
    public class VulnerableData
    {
        public VulnerableData(XmlNode node)
        {
            this.mAnim = HdXmlUtils.GetString(node, "anim", string.Empty);
        }
        public string Anim
        {
            get
            {
                return this.mAnim;
            }
        }
        private string mAnim;
    }
}
