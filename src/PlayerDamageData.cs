/*
 * Reads eight strings from one XML node, one per screen direction (up, down, left, right and the
 * four diagonals), plus one float damage time. It exposes them through read-only properties. Each
 * direction string is requested with an empty string as its fallback.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class PlayerDamageData
{
    public string _damageUp;
    public string _damageUpRight;
    public string _damageRight;
    public string _damageDownRight;
    public string _damageDown;
    public string _damageDownLeft;
    public string _damageLeft;
    public string _damageUpLeft;
    /// <summary>
    /// The 1f initializer never survives construction. The constructor always overwrites it,
    /// passing 0 as the fallback to GetFloat.
    /// </summary>
    public float _damageTime = 1f;

    /// <summary>
    /// Each attribute is read independently, so the order of these calls does not matter, and the
    /// node is not kept after construction.
    /// </summary>
    public PlayerDamageData(XmlNode node)
    {
        _damageUp = HdXmlUtils.GetString(node, "damage_up", string.Empty);
        _damageUpRight = HdXmlUtils.GetString(node, "damage_up_right", string.Empty);
        _damageRight = HdXmlUtils.GetString(node, "damage_right", string.Empty);
        _damageDownRight = HdXmlUtils.GetString(node, "damage_down_right", string.Empty);
        _damageDown = HdXmlUtils.GetString(node, "damage_down", string.Empty);
        _damageDownLeft = HdXmlUtils.GetString(node, "damage_down_left", string.Empty);
        _damageLeft = HdXmlUtils.GetString(node, "damage_left", string.Empty);
        _damageUpLeft = HdXmlUtils.GetString(node, "damage_up_left", string.Empty);
        _damageTime = HdXmlUtils.GetFloat(node, "damage_time", 0);
    }

    public string DamageDown
    {
        get { return _damageDown; }
    }

    public string DamageDownLeft
    {
        get { return _damageDownLeft; }
    }

    public string DamageDownRight
    {
        get { return _damageDownRight; }
    }

    public string DamageLeft
    {
        get { return _damageLeft; }
    }

    public string DamageRight
    {
        get { return _damageRight; }
    }

    public string DamageUp
    {
        get { return _damageUp; }
    }

    public string DamageUpLeft
    {
        get { return _damageUpLeft; }
    }

    public string DamageUpRight
    {
        get { return _damageUpRight; }
    }

    public float DamageTime
    {
        get { return _damageTime; }
    }
}
