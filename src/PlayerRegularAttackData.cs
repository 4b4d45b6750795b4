/*
 * Extends PlayerAttackData with parry, block and attack-override times. The base constructor reads
 * the same node first.
 */
using System.Xml;

[System.Serializable]
public class PlayerRegularAttackData : PlayerAttackData
{
    public float _parryTime = 1.0f;
    public float _blockTime = 1.0f;
    public float _attackOverrideTime = 0.1f;

    public PlayerRegularAttackData(XmlNode node)
        : base(node)
    {
        // The fallbacks here are 0, not the 1.0, 1.0 and 0.1 initializers, which the constructor
        // always overwrites.
        _parryTime = HdXmlUtils.GetFloat(node, "parry_time", 0);
        _blockTime = HdXmlUtils.GetFloat(node, "block_time", 0);
        _attackOverrideTime = HdXmlUtils.GetFloat(node, "attack_override_time", 0);
    }

    public float ParryTime
    {
        get { return _parryTime; }
    }

    public float BlockTime
    {
        get { return _blockTime; }
    }

    public float AttackOverrideTime
    {
        get { return _attackOverrideTime; }
    }
}
