/*
 * Reads the bonus table and returns start points, step points, duration or zero-bonus percentage
 * for the win, time, damage_taken and perfect types by finding the entry with that type.
 */
using System;
using System.Xml;
using System.Collections.Generic;


public class Bonuses
{
    #region Members
    private List<Bonus> mBonuses;
    #endregion

    public Bonuses(XmlNode node)
    {
        mBonuses = new List<Bonus>();
        // Begins at the first bonus child and reads every later sibling as a bonus, whatever its
        // element name.
        for (XmlNode child = HdXmlUtils.GetChild(node, "bonus"); child != null; child = child.NextSibling)
        {
            Bonus bonus = new Bonus(child);            
            mBonuses.Add(bonus);
        }
    }

    public int GetWinBonusStepPoints()
    {
        return GetBonusByType("win").PointsStep;
    }

    public int GetTimeBonusStepPoints()
    {
        return GetBonusByType("time").PointsStep;
    }

    public int GetDamageTakenBonusStepPoints()
    {
        return GetBonusByType("damage_taken").PointsStep;
    }
	
    public int GetPerfectBonusStepPoints()
    {
        return GetBonusByType("perfect").PointsStep;
    }
	
    public int GetWinBonusStartPoints()
    {
        return GetBonusByType("win").PointsStart;
    }

    public int GetTimeBonusStartPoints()
    {
        return GetBonusByType("time").PointsStart;
    }
	
    public float GetTimeBonusDuration()
    {
        return GetBonusByType("time").Duration;
    }

    public int GetDamageTakenBonusStartPoints()
    {
        return GetBonusByType("damage_taken").PointsStart;
    }

    public float GetPerfectPercentageForDamageTaken()
    {
        // The percentage comes from the damage_taken entry, not from the perfect one.
        return GetBonusByType("damage_taken").PercentForZeroBonus;
    }

    public int GetPerfectBonusStartPoints()
    {
        return GetBonusByType("perfect").PointsStart;
    }
	
    /// <summary>
    /// Returns the first entry of that type, or null; the public getters read through it, so a type
    /// missing from the table throws NullReferenceException.
    /// </summary>
    private Bonus GetBonusByType(string type)
    {
        Bonus b = null;
        foreach(Bonus bonus in mBonuses)
        {
            if(bonus.Type == type)
            {
                b = bonus;
                break;
            }
        }
        
        return b;
    }
}
