/*
 * Holds one attack's configuration read from an XML node: a set of animation names for each of
 * eight directions, plus five timing values. The constructor reads each direction's child element,
 * such as up_right, into a nested Animations object. Each Animations object reads six animation
 * names from its own element. Both classes are Serializable and expose their data through
 * read-only properties as well as public fields.
 */
using System;
using System.Xml;

[Serializable]
public class PlayerAttackData
{
    #region Fields
    public Animations _up;
    public Animations _upRight;
    public Animations _right;

    public Animations _downRight;
    public Animations _down;
    public Animations _downLeft;

    public Animations _left;
    public Animations _upLeft;

    /// <summary>
    /// The constructor overwrites these initial values and passes 0 as the fallback, so a node
    /// lacking a timing value yields 0 rather than 1 or 0.5.
    /// </summary>
    public float _preparationTime = 1f;
    public float _executionTime = 1f;
    public float _overshootTime = 1f;
    public float _blendTime = 1f;
    public float _applyDamageTime = 0.5f;
    #endregion Fields

    #region Constructors
    public PlayerAttackData (XmlNode node)
    {
        // Each direction comes from its own child element, named with underscores; for example,
        // the up_right child fills _upRight.
        _up = new Animations(node["up"]);
        _upRight = new Animations(node["up_right"]);
        _right = new Animations(node["right"]);

        _downRight = new Animations(node["down_right"]);
        _down = new Animations(node["down"]);
        _downLeft = new Animations(node["down_left"]);

        _left = new Animations(node["left"]);
        _upLeft = new Animations(node["up_left"]);

        // Timings are read from the same node that holds the direction children, not from the
        // children themselves.
        _preparationTime = HdXmlUtils.GetFloat(node, "preparation_time", 0);
        _executionTime = HdXmlUtils.GetFloat(node, "execution_time", 0);
        _overshootTime = HdXmlUtils.GetFloat(node, "overshoot_time", 0);
        _blendTime = HdXmlUtils.GetFloat(node, "blend_time", 0);
        _applyDamageTime = HdXmlUtils.GetFloat(node, "apply_damage_time", 0);
    }
    #endregion Constructors

    #region Properties
    /// <summary>
    /// These give read-only access, but the public fields behind them can still be assigned
    /// directly.
    /// </summary>
    public Animations Left
    {
        get { return _left; }
    }
    public Animations Down
    {
        get { return _down; }
    }
    public Animations DownLeft
    {
        get { return _downLeft; }
    }
    public Animations DownRight
    {
        get { return _downRight; }
    }
    public Animations Right
    {
        get { return _right; }
    }
    public Animations Up
    {
        get { return _up; }
    }
    public Animations UpLeft
    {
        get { return _upLeft; }
    }
    public Animations UpRight
    {
        get { return _upRight; }
    }
    //------------------------------------
    public float PreparationTime
    {
        get { return _preparationTime; }
    }
    public float ExecutionTime
    {
        get { return _executionTime; }
    }
    public float OvershootTime
    {
        get { return _overshootTime; }
    }
    public float BlendTime
    {
        get { return _blendTime; }
    }
    public float ApplyDamageTime
    {
        get { return _applyDamageTime; }
    }
    #endregion Properties

    /// <summary>
    /// Animation names for one direction: one per attack phase matching the timing values, plus
    /// parry and block entries.
    /// </summary>
    [Serializable]
    public class Animations
    {
        #region Fields
        public string _animPreparation;
        public string _animExecution;
        public string _animOvershoot;
        public string _animBlend;
        public string _animParry;
        public string _animBlock;
        #endregion Fields

        #region Constructors 
        /// <summary>
        /// A missing value falls back to the empty string passed here; the overshoot key is spelled
        /// anim_over_shoot, unlike the overshoot_time timing key.
        /// </summary>
        public Animations (XmlNode node)
        {
            _animPreparation = HdXmlUtils.GetString(node, "anim_preparation", string.Empty);
            _animExecution = HdXmlUtils.GetString(node, "anim_execution", string.Empty);
            _animOvershoot = HdXmlUtils.GetString(node, "anim_over_shoot", string.Empty);
            _animBlend = HdXmlUtils.GetString(node, "anim_blend", string.Empty);
            _animParry = HdXmlUtils.GetString(node, "anim_parry", string.Empty);
            _animBlock = HdXmlUtils.GetString(node, "anim_block", string.Empty);
        }
        #endregion Constructors

        #region Properties
        public string AnimPreparation
        {
            get { return _animPreparation; }
        }
        public string AnimExecution
        {
            get { return _animExecution; }
        }
        public string AnimOvershoot
        {
            get { return _animOvershoot; }
        }
        public string AnimBlend
        {
            get { return _animBlend; }
        }
        public string AnimParry
        {
            get { return _animParry; }
        }
        public string AnimBlock
        {
            get { return _animBlock; }
        }
        #endregion Properties
    }
}
