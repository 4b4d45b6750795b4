/*
 * Holds one score bonus entry from XML: a type key, start and step points, a duration and a
 * percentage for the zero-bonus case, all defaulting to empty or 0 when absent.
 */
using System;
using System.Xml;


public class Bonus
{
    private string mType;
    private int mPointsStart;
    private int mPointsStep;
    private float mDuration;
    /// <summary>
    /// Bonuses reads this from the damage_taken entry.
    /// </summary>
    private float mPercentForZeroBonus;


    public Bonus(XmlNode node)
	{
        mType = HdXmlUtils.GetString(node, "type", string.Empty);
        mPointsStart = HdXmlUtils.GetInt(node, "points_start", 0);
        mPointsStep = HdXmlUtils.GetInt(node, "points_step", 0);
        mDuration = HdXmlUtils.GetFloat(node, "duration", 0);
        mPercentForZeroBonus = HdXmlUtils.GetFloat(node, "percent_for_zero_bonus", 0);
	 }
	
    public string Type
    {
        get { return mType; }
    }

    public int PointsStart
    {
        get { return mPointsStart; }
    }

    public int PointsStep
    {
        get { return mPointsStep; }
    }

    public float Duration
    {
        get { return mDuration; }
    }

    public float PercentForZeroBonus
    {
        get{ return mPercentForZeroBonus; }
    }
}
