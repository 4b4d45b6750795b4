/*
 * Tracks one battle's progress within a mission (completed, locked, failed attempts) on top of its
 * shared BattleData definition. CreateRunTimeData must be called before anything else: it links
 * the definition and the parent mission and resets progress. After that, RunCustomEvent can hand
 * the battle's scripts for a trigger to the labour manager, which it reaches through the mission.
 */
using System.Collections.Generic;

public class Battle
{
    private BattleData mCurrentBattleData;
    private bool mIsCompleted;
    private bool mIsLocked;
    private int mFailedAttempts;
    private Mission mMission;
    
    public Battle()
    {

    }
	
    public void CreateRunTimeData(BattleData data, Mission parentMisision)
    {
        mMission = parentMisision;
        mCurrentBattleData = data;
        SetDefaultInfo();
    }

    /// <summary>
    /// Resets the battle to incomplete and locked; FailedAttempts is left as it is.
    /// </summary>
    public void SetDefaultInfo()
    {
        mIsCompleted = false;
        mIsLocked = true;
    }

    /// <summary>
    /// Does nothing when the battle defines no scripts for this trigger, because GetEvents returns
    /// null in that case.
    /// </summary>
    public void RunCustomEvent(eCustomEvent customEvent)
    {
        List<string> events = mCurrentBattleData.GetEvents(customEvent);
        if (events == null)
            return;

        mMission.Labour.Manager.RunCustomEvents(events);
    }

    #region Properties

    public BattleData BattleData
    {
        get
        {
            return mCurrentBattleData;
        }
    }

    public bool IsCompleted
    {
        get
        {
            return mIsCompleted;
        }
        set
        {
            mIsCompleted = value;
        }
    }

    public bool IsLocked
    {
        get
        {
            return mIsLocked;
        }
        set
        {
            mIsLocked = value;
        }
    }

    public int FailedAttempts
    {
        get
        {
            return mFailedAttempts;
        }
        set
        {
            mFailedAttempts = value;
        }
    }

    public Mission ParentMission
    {
        get
        {
            return mMission;
        }
    }
    #endregion 
}
