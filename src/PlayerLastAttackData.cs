/*
 * Extends PlayerAttackData with a slow-down time, a slow-down factor and a bonus damage factor for
 * an attack. The base constructor reads the same node first.
 */
using System.Xml;

[System.Serializable]
public class PlayerLastAttackData : PlayerAttackData
{
    public float _slowDownTime = 0.4f;
    public float _slowDownFactor = 0.1f;
    public float _bonusDamageFactor = 1f;

    public PlayerLastAttackData(XmlNode node)
        : base(node)
    {
        // These fallbacks equal the field initializers, so whenever GetFloat falls back the values
        // are 0.4, 0.1 and 1.
        _slowDownTime = HdXmlUtils.GetFloat(node, "slow_down_time", 0.4f);
        _slowDownFactor = HdXmlUtils.GetFloat(node, "slow_down_factor", 0.1f);
        _bonusDamageFactor = HdXmlUtils.GetFloat(node, "bonus_damage_factor", 1f);
    }

    public float BonusDamageFactor
    {
        get { return _bonusDamageFactor; }
    }

    public float SlowDownFactor
    {
        get { return _slowDownFactor; }
    }

    public float SlowDownTime
    {
        get { return _slowDownTime; }
    }
}
