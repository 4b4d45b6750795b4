/*
 * Holds one score award entry read from XML: its type key, starting points and per-step points,
 * each defaulting to empty or 0 when absent.
 */
using System;
using System.Xml;


public class Award
{
    private string mType;
    private int mStartPoint;
    private int mStepPoints;

    public Award(XmlNode node)
    {
        mType = HdXmlUtils.GetString(node, "type", string.Empty);
        mStartPoint = HdXmlUtils.GetInt(node, "points_start", 0);
        mStepPoints = HdXmlUtils.GetInt(node, "points_step", 0);
    }
	
    public string Type
    {
        get { return mType; }
    }

    public int StartPoint
    {
        get { return mStartPoint; }
    }

    public int StepPoints
    {
        get { return mStepPoints; }
    }
}
