/*
 * Reads the award table and returns the start and step points for the hit, combo stage and combo
 * complete award types by looking up the entry with that type.
 */
using System;
using System.Xml;
using System.Collections.Generic;


public class Awards
{
    #region Members
    private List<Award> mAwards;
    #endregion

    public Awards(XmlNode node)
    {
        mAwards = new List<Award>();
        // Starts at the first award child and then takes every later sibling, whatever its element
        // name, as an award.
        for (XmlNode child = HdXmlUtils.GetChild(node, "award"); child != null; child = child.NextSibling)
        {
            Award award = new Award(child);            
            mAwards.Add(award);
        }
    }

    public int GetComboStageCompleteStepPoints()
    {
        return GetAwardByType("combo_stage").StepPoints;
    }
	
    public int GetComboCompleteStepPoints()
    {
        return GetAwardByType("combo_complete").StepPoints;
    }

    public int GetSuccessfulHitStepPoints()
    {
        return GetAwardByType("hit").StepPoints;
    }

    public int GetComboStageCompleteStartPoints()
    {
        return GetAwardByType("combo_stage").StartPoint;
    }

    public int GetComboCompleteStartPoints()
    {
        return GetAwardByType("combo_complete").StartPoint;
    }

    public int GetSuccessfulHitStartPoints()
    {
        return GetAwardByType("hit").StartPoint;
    }
    
    /// <summary>
    /// The first entry with the type wins; a missing type returns null, so each getter needs its
    /// type to be present in the table.
    /// </summary>
    private Award GetAwardByType(string type)
    {
        Award a = null;
        foreach(Award award in mAwards)
        {
            if(award.Type == type)
            {
                a = award;
                break;
            }
        }
        
        return a;
    }
}
