using System;
using System.Xml;

/// <summary>
/// Cost.
/// </summary>
public class Cost
{
    /// <summary>
    /// Processing result.
    /// </summary>
    [Flags]
    public enum CheckResult
    {
        Success = 0x00,
        FailedSoftCurrency = 0x01, // Bit 1
        FailedHardCurrency = 0x02, // Bit 2
    }

    /// <summary>
    /// The soft currency price on this shortcut.
    /// </summary>
    public int _softCurrency;

    /// <summary>
    /// The hard currency price on this shortcut.
    /// </summary>
    public int _hardCurrency;

    /// <summary>
    /// Initializes a new instance of the <see cref="Cost"/> class.
    /// </summary>
    public Cost()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Cost"/> class.
    /// </summary>
    /// <param name='node'>Node</param>
    public Cost(XmlNode node)
    {
        _hardCurrency = HdXmlUtils.GetInt(node, "hard_currency", 0);
        _softCurrency = HdXmlUtils.GetInt(node, "soft_currency", 0);
    }

    #region Property
    /// <summary>
    /// Gets or sets the soft currency.
    /// </summary>
    /// <value>The soft currency.</value>
    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }

        set
        {
            _softCurrency = value;
        }
    }

    /// <summary>
    /// Gets or sets the hard currency.
    /// </summary>
    /// <value>The hard currency.</value>
    public int HardCurrency
    {
        get
        {
            return _hardCurrency;
        }

        set
        {
            _hardCurrency = value;
        }
    }
    #endregion

    public void Add(Cost cost)
    {
        _softCurrency += cost.SoftCurrency;
        _hardCurrency += cost.HardCurrency;
    }

    /// <summary>
    /// Adds the specified cost.
    /// </summary>
    /// <returns>The add.</returns>
    /// <param name="c1">C1.</param>
    /// <param name="c2">C2.</param>
    public static Cost operator +(Cost c1, Cost c2)
    {
        c1.Add(c2);
        return c1;
    }
}
