using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A tutorial consists by a list of steps. A step is like a "unit" of stuff to do. A step is executed and after
/// some conditions are met it goes to the next one. Every step has the same structure of phases: <br/>
/// - Start: Conditions that indicate when the step should start. The step will wait here until these conditions are met. <br/>
/// - WaitForUser: Some conditions that the step will check. After the conditions are met it will go to the next stage. <br/>
/// - End: Conditions that the step will check to determine that it is over. For example the user should kill X enemies, then
/// the conditions to end the step will be to check for User/Enemy combat. <br/>
/// Note that every stage has Events to execute (Ex. At the start of the step change the pause button to "User only" and
/// shows a piece of text)
/// </summary>
public class Tutorial
{
    
    public enum eState
    {
        Idle,               // The tutorial does not execute step
        Start,              // Executes the start events of the new step and transitions to CheckConditions
        CheckConditions,    // Checks for the some conditions. After conditions are check to keep waiting for user or to end the step
        WaitForUser,        // Waits for the user to do some stuff
        End,                // Checks for the end condition to go for the net step
        Count
    }

	TutorialData mData = null;
	int mStepIndex = 0;
	bool mIsFinished = false;
	eState mState;
	int mStepPlayCount = 1;
	float mStepTimer = 0;
	float mDeltaTime = 0;
	int mEnemyAttackCount = 0;
	int mParryCount = 0;
	bool mIsPlayerSwapped = false;

	private Dictionary<TutorialData.UIButtons, GameObject> mButtonDict = null;

    public TutorialData.TutorialStep CurrentStep
    {
        get { return mData.Steps[mStepIndex]; }
    }

    public TutorialData Data
    {
        get { return mData; }
    }

    public bool IsFinished
    {
        get { return mIsFinished; }
    }

    public int StepPlayCount
    {
        get { return mStepPlayCount; }
    }

    public int ParryCount
    {
        get { return mParryCount; }
    }

    public int EnemyAttackCount
    {
        get { return mEnemyAttackCount; }
    }

    public float StepTimer
    {
        get { return mStepTimer; }
    }

    public bool IsPlayerSwapped
    {
        get { return mIsPlayerSwapped; }
        set { mIsPlayerSwapped = value; }
    }

	public Tutorial(TutorialData data)
	{
		mData = data;
		mStepIndex = 0;
		mStepPlayCount = 1;
		mIsFinished = false;
		mState = eState.Idle;
		mStepTimer = 0;
		mButtonDict = new Dictionary<TutorialData.UIButtons, GameObject>();
	}

	public void AddUIButton(TutorialData.UIButtons type, GameObject obj)
	{
		mButtonDict.Add(type, obj);
	}

	public void RemoveUIButton(TutorialData.UIButtons type)
	{
		if (mButtonDict.ContainsKey(type))
		{
			mButtonDict.Remove(type);
		}
	}

	public void ShowUIButtons(string[] buttons)
	{
		List<string> buttonList = new List<string>(buttons);
		
		foreach (KeyValuePair<TutorialData.UIButtons, GameObject> entry in mButtonDict)
		{
			if (buttonList.Contains(entry.Key.ToString()) || buttonList.Contains("All"))
			{
				entry.Value.SetActive(true);
			}
			else
			{
				entry.Value.SetActive(false);
			}
		}
	}

    public bool IsFinishedByChance()
    {
        if (mData.FinishConditions.Count > 0)
        {
            if (TutorialUtils.TryCheckingGenericConditions(mData.FinishConditions))
                return true;
        } 

        return false;
    }

    public bool CanStart()
    {
        if (TutorialUtils.TryCheckingGenericConditions(mData.StartConditions))
            return true;

        return false;
    }

    public void Start()
    {
        mState = eState.Start;
    }

    public void Update(float deltaTime)
    {
        if (Main.Instance.CurrentGameMode == null)
            return;

        GameMode gameMode = Main.Instance.CurrentGameMode;

        if (gameMode.Mode != CurrentStep.GameMode || !gameMode.AllAssetLoaded)
        {
            return;
        }

        mDeltaTime = deltaTime;
        mStepTimer += mDeltaTime;

        if (mState == eState.Start && TutorialUtils.TryExecuteEvents(CurrentStep.StartEvents))
        {
            mStepTimer = 0;
            mState = eState.CheckConditions;
        }

        if ((mState == eState.CheckConditions) && TutorialUtils.TryCheckingConditions(CurrentStep.Conditions))
        {
            if (CurrentStep.UserConditions.Count > 0)
            {
                mState = eState.WaitForUser;
            }
            else
            {
                mState = eState.End;
            }

            TutorialUtils.TryExecuteEvents(CurrentStep.OnConditionsEvents);
        }

        if (mState == eState.WaitForUser)
        {
        }
        else if ((mState == eState.End) && TutorialUtils.TryCheckingConditions(CurrentStep.EndConditions))
        {
            FinishStep();
        }
    }

    public bool OnUserAction(TutorialData.eCondition type, string arg)
    {
        if (mState == eState.WaitForUser)
        {
            // As the tutorial scratch is automatic, if the current step is not scratch tutorial and if a scratch event comes
            // return true
            if (type == TutorialData.eCondition.Scratch && CurrentStep.IsScratchTutorial == false)
            {
                return true;
            }

            if (TutorialUtils.IsUserEventValid(CurrentStep.UserConditions, type, arg))
            {
                mState = eState.End;
                TutorialUtils.TryExecuteEvents(CurrentStep.OnUserEvents);
                return true;
            }

            return false;
        }

        return true;
    }

    public void OnEnemyAttackDone()
    {
        mEnemyAttackCount++;
    }

    public void OnParrySuccess()
    {
        mParryCount++;
    }

    public void CheckAndFinishStep(string arg)
    {
        if (string.IsNullOrEmpty(arg))
        {
            FinishStep();
        }
        else
        {
            string[] split = arg.Split(',');
            if (split[0] == "PlayerState" && CombatController.Instance.PlayerControllerWrapper != null)
            {
                if (CombatController.Instance.PlayerControllerWrapper.CurrentStateName == split[1])
                {
                    GotoStep(int.Parse(split[2]));
                }
            }
        }
    }

    public void GotoPreviousStep()
    {
        GotoStep(mStepIndex-1);    
    }

    void GoToNextStep()
    {
        GotoStep(mStepIndex + 1);
    }

    public void GotoStep(int step)
    {
        mStepIndex = step;
        mEnemyAttackCount = 0;
        mParryCount = 0;
        IsPlayerSwapped = false;
        mStepPlayCount = 1;

        if (mStepIndex == mData.Steps.Count)
        {
            mIsFinished = true;
        }
        else
        {
            mState = eState.Start;
        }
    }

    void FinishStep()
    {
        if (mStepPlayCount < CurrentStep.RepeatCount)
        {
            mStepPlayCount++;
            mState = eState.Start;
        }
        else
        {
            GoToNextStep();
        }
    }
}
