/*
 * Holds a player's stats and visual setup as two nested objects. The constructor creates both
 * empty, and the Stats and Visual setters can replace them. PlayerStats keeps HP, fight stamina,
 * attack power, skill points and mitigation as plain numbers, with no checks on range or on how
 * current and total values relate. PlayerVisual keeps model and equipment identifiers as strings.
 * ShallowCopy on the outer class clones both nested objects, so a copy can be edited without
 * touching the original's stats or visuals.
 */
using UnityEngine;

[System.Serializable]
public class PlayerConfig
{
    /// <summary>
    /// Never null after construction, but the public setter accepts null, after which ShallowCopy
    /// throws.
    /// </summary>
    private PlayerStats _stats;
    private PlayerVisual _visual;

    public PlayerConfig()
    {
        _stats = new PlayerStats();
        _visual = new PlayerVisual();
    }

    public PlayerStats Stats
    {
        get { return _stats; }
        set { _stats = value; }
    }

    public PlayerVisual Visual
    {
        get { return _visual; }
        set { _visual = value; }
    }

    /// <summary>
    /// Builds a new config whose Stats and Visual are member-wise clones of this one's. The
    /// constructor's fresh empty objects are created first and then replaced by the initializer.
    /// Every stats field is a number and every visual field is an immutable string, so the copy
    /// shares no changeable state with the original. Throws NullReferenceException if Stats or
    /// Visual has been set to null.
    /// </summary>
    public PlayerConfig ShallowCopy()
    {
        return new PlayerConfig
        {
            Stats = Stats.ShallowCopy(),
            Visual = Visual.ShallowCopy()
        };
    }

    /// <summary>
    /// Plain bag of numeric player stats. The setters store any value, so keeping CurrentHp between
    /// 0 and TotalHp, or stamina within its total, is up to callers.
    /// </summary>
    public class PlayerStats
    {
        private int mSkillPoints;
        private float mCurrentHp;
        private float mTotalHp;
        private float mFightStartHp;
        private float mCurrentFightStamina;
        private float mTotalFightStamina;
        private float mCurrentAttackPower;
        private float mTotalAttackPower;
        private float mMitigationPercentage;

        /// <summary>
        /// Zeroes five fields explicitly. The other four (FightStartHp, both attack power values
        /// and MitigationPercentage) keep the language default of 0, so a new instance is all zeros
        /// either way.
        /// </summary>
        public PlayerStats()
        {
            mSkillPoints = 0;
            mCurrentHp = 0;
            mTotalHp = 0;
            mCurrentFightStamina = 0;
            mTotalFightStamina = 0;
        }

        /// <summary>
        /// Copies all nine values from another instance through its getters, which matches calling
        /// ShallowCopy on it. Passing null throws NullReferenceException.
        /// </summary>
        public PlayerStats(PlayerStats stats)
        {
            mSkillPoints = stats.SkillPoints;
            mCurrentHp = stats.CurrentHp;
            mTotalHp = stats.TotalHp;
            mFightStartHp = stats.FightStartHp;
            mCurrentAttackPower = stats.CurrentAttackPower;
            mTotalAttackPower = stats.TotalAttackPower;
            mCurrentFightStamina = stats.CurrentFightStamina;
            mTotalFightStamina = stats.TotalFightStamina;
            mMitigationPercentage = stats.MitigationPercentage;
        }

        /// <summary>
        /// MemberwiseClone copies every field, and all of them are value types, so the clone is
        /// fully independent.
        /// </summary>
        public PlayerStats ShallowCopy()
        {
            return (PlayerStats)this.MemberwiseClone();
        }

        public int SkillPoints
        {
            get { return this.mSkillPoints; }
            set { this.mSkillPoints = value; }
        }

        public float CurrentHp
        {
            get { return mCurrentHp; }
            set { mCurrentHp = value; }
        }

        public float TotalHp
        {
            get { return mTotalHp; }
            set { mTotalHp = value; }
        }

        public float FightStartHp
        {
            get { return mFightStartHp; }
            set { mFightStartHp = value; }
        }

        public float CurrentAttackPower
        {
            get { return mCurrentAttackPower; }
            set { mCurrentAttackPower = value; }
        }

        public float TotalAttackPower
        {
            get { return mTotalAttackPower; }
            set { mTotalAttackPower = value; }
        }

        public float CurrentFightStamina
        {
            get { return mCurrentFightStamina; }
            set { mCurrentFightStamina = value; }
        }

        public float TotalFightStamina
        {
            get { return mTotalFightStamina; }
            set { mTotalFightStamina = value; }
        }

        public float MitigationPercentage
        {
            get { return mMitigationPercentage; }
            set { mMitigationPercentage = value; }
        }
    }

    /// <summary>
    /// Model names and equipment ids are public fields behind matching properties, so writing a
    /// field or its property has the same effect.
    /// </summary>
    public class PlayerVisual
    {
        /// <summary>
        /// These four have no initializer and start as null, while the fields below start as empty
        /// strings. Code reading a model name should expect null until it is assigned.
        /// </summary>
        public string _modelBody;
        public string _modelHead;
        public string _modelLeftHand;
        public string _modelRightHand;

        public string mModelLeftArm = string.Empty;
        public string mModelRightArm = string.Empty;
        public string mModelLeftShin = string.Empty;
        public string mModelRightShin = string.Empty;
        public string mModelLeftShoulder = string.Empty;
        public string mModelRightShoulder = string.Empty;

        public string mArmorId = string.Empty;
        public string mHelmetId = string.Empty;
        public string mLeftHandId = string.Empty;
        public string mRightHandId = string.Empty;
        public string mArmPadId = string.Empty;
        public string mLeftArmPadId = string.Empty;
        public string mRightArmPadId = string.Empty;
        public string mLeftShinPadId = string.Empty;
        public string mRightShinPadId = string.Empty;
        public string mLeftShoulderPadId = string.Empty;
        public string mRightShoulderPadId = string.Empty;

        public PlayerVisual()
        {
        }

        /// <summary>
        /// Clones all string fields by reference. Strings are immutable, so later assignments on
        /// the copy never show in the original.
        /// </summary>
        public PlayerVisual ShallowCopy()
        {
            return (PlayerVisual)this.MemberwiseClone();
        }

        public string ModelBody
        {
            get { return _modelBody; }
            set { _modelBody = value; }
        }

        public string ModelHead
        {
            get { return _modelHead; }
            set { _modelHead = value; }
        }

        public string ModelLeftHand
        {
            get { return _modelLeftHand; }
            set { _modelLeftHand = value; }
        }

        public string ModelRightHand
        {
            get { return _modelRightHand; }
            set { _modelRightHand = value; }
        }

        public string ModelLeftArm
        {
            get { return mModelLeftArm; }
            set { mModelLeftArm = value; }
        }

        public string ModelRightArm
        {
            get { return mModelRightArm; }
            set { mModelRightArm = value; }
        }

        public string ModelLeftShin
        {
            get { return mModelLeftShin; }
            set { mModelLeftShin = value; }
        }

        public string ModelRightShin
        {
            get { return mModelRightShin; }
            set { mModelRightShin = value; }
        }

        public string ModelLeftShoulder
        {
            get { return mModelLeftShoulder; }
            set { mModelLeftShoulder = value; }
        }

        public string ModelRightShoulder
        {
            get { return mModelRightShoulder; }
            set { mModelRightShoulder = value; }
        }

        public string ArmorId
        {
            get { return mArmorId; }
            set { mArmorId = value; }
        }

        public string HelmetId
        {
            get { return mHelmetId; }
            set { mHelmetId = value; }
        }

        public string LeftHandID
        {
            get { return mLeftHandId; }
            set { mLeftHandId = value; }
        }

        public string RightHandID
        {
            get { return mRightHandId; }
            set { mRightHandId = value; }
        }

        public string LeftArmPadID
        {
            get { return mLeftArmPadId; }
            set { mLeftArmPadId = value; }
        }

        public string RightArmPadID
        {
            get { return mRightArmPadId; }
            set { mRightArmPadId = value; }
        }

        public string LeftShinPadID
        {
            get { return mLeftShinPadId; }
            set { mLeftShinPadId = value; }
        }

        public string RightShinPadID
        {
            get { return mRightShinPadId; }
            set { mRightShinPadId = value; }
        }

        public string LeftShoulderPadID
        {
            get { return mLeftShoulderPadId; }
            set { mLeftShoulderPadId = value; }
        }

        public string RightShoulderPadID
        {
            get { return mRightShoulderPadId; }
            set { mRightShoulderPadId = value; }
        }
    }
}
