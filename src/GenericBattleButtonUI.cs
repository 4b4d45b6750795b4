/*
 * Shows one battle or mission entry: its progress text, progress bar and completion tick, plus the
 * selection glow and lock icon. Other code assigns the Mission and Battle properties. Start draws
 * the progress once, so Mission should be set before Start or SetInfo called again. What is shown
 * depends on the mission type: counts and a bar for story and generic missions, and a single
 * number for fighting-pit and contract-fight missions.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericBattleButtonUI : MonoBehaviour
{
    public List<UIImageButton> mAllButtons;
    public GameObject mGlowSprite;
    public GameObject mLockObject;
    public GameObject mTickMark;
    public GameObject mNormalObject;
    public GameObject mBossImage;
    
    public UISysFontLabel mBossName;
    public UISysFontLabel mMissionInfo; // Battles completed
    
    public UISlider mPrgressBar;
    
    /// <summary>
    /// Set only through the public properties; SetInfo and SetSelected do nothing with them while
    /// they are null.
    /// </summary>
    private Battle mBattle;
    private Mission mMission;
    private bool mIsSelected;
    private string mUserData;
    
    // Use this for initialization
    void Start () 
    {
        // Does nothing if Mission has not been assigned yet.
        SetInfo();
    }
	
	// Update is called once per frame
	void Update () 
    {
    
    }
    
    /// <summary>
    /// Each display element is optional and skipped when it is not assigned in the inspector.
    /// </summary>
    public void SetInfo()
    {
        if(mMission == null)
            return;
        if(mMission.CurrentMissionData.MissionType == eMissionType.StoryMission)
        {
            int lBattlesCompleted = mMission.GetNumberOfBattlesCompleted();
            int lBattleCount = mMission.GetNumberOfBattles();
            if(mMissionInfo != null)
            {
                mMissionInfo.Text = string.Format("{0}/{1}", lBattlesCompleted, lBattleCount);
                mMissionInfo.ForceUpdate = false;
            }
            if(mPrgressBar != null)
            {
                // For example, 3 of 5 battles completed shows "3/5" and a slider value of 0.6.
                mPrgressBar.sliderValue = (float)lBattlesCompleted / (float)lBattleCount;
            }
            if(mTickMark != null)
            {
                // A completed story mission also swaps the first child UISprite to
                // "story_icon_over". This is not undone when the count later differs.
                if(lBattlesCompleted == lBattleCount)
                {
                    mTickMark.SetActive(true);
                    UISprite lBGSprite = gameObject.GetComponentInChildren<UISprite>();
                    if(lBGSprite != null)
                        lBGSprite.spriteName = "story_icon_over";
                }
                else
                {
                    mTickMark.SetActive(false);
                }
            }
        }
        else if (mMission.CurrentMissionData.MissionType == eMissionType.GenericMission)
        {
            int lBattlesCompleted = mMission.GetNumberOfBattlesCompleted();
            int lBattleCount = mMission.GetNumberOfBattles();
            if(mMissionInfo != null)
            {
                mMissionInfo.Text = string.Format("{0}/{1}", lBattlesCompleted, lBattleCount);
                mMissionInfo.ForceUpdate = false;
            }
            if(mPrgressBar != null)
            {
                mPrgressBar.sliderValue = (float)lBattlesCompleted / (float)lBattleCount;
            }
            if(mTickMark != null)
            {
                if(lBattlesCompleted == lBattleCount)
                    mTickMark.SetActive(true);
                else
                    mTickMark.SetActive(false);
            }
        }
        else if (mMission.CurrentMissionData.MissionType == eMissionType.FightingPit)
        {
            // Fighting-pit entries show the best streak finish of the current fighting pit, not a
            // battle count.
            int lBestStreakFinish = Singleton<HdFightingPitEventDataManager>.Instance.GetCurrentFightingPit().BestStreakFinish;
            if(mMissionInfo != null)
            {
                mMissionInfo.Text = string.Format("{0}", lBestStreakFinish);
                mMissionInfo.ForceUpdate = false;
            }
        }
        else if (mMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
        {
            // The stage is shown plus one, so a CurrentStage() of 0 appears as "1".
            int lContractFightStage = Singleton<HdContractFightEventDataManager>.Instance.CurrentStage() + 1;
            if(mMissionInfo != null)
            {
                mMissionInfo.Text = string.Format("{0}", lContractFightStage);
                mMissionInfo.ForceUpdate = false;
            }
        }
    }
    
    // Change the look of 'locked' status, glow etc...
    public void SetSelected(bool state)
    {
        if(mGlowSprite != null)
            mGlowSprite.SetActive(state);
			
        // The lock look changes only when both objects and a Battle are assigned. Unlike the
        // IsSelected setter, this does not update mIsSelected.
        if(mNormalObject != null && mLockObject != null && mBattle != null)
        {
             if(mBattle.IsLocked)
             {
                mLockObject.SetActive(true);
                mNormalObject.SetActive(false);
             }
             else
             {
                mLockObject.SetActive(false);
                mNormalObject.SetActive(true);
             }
        }
    }
    
    public Battle Battle
    {
        get
        {
            return mBattle;
        }
        set
        {
            mBattle = value;
        }
    }
    
    public Mission Mission
    {
        get
        {
            return mMission;
        }
        set
        {
            mMission = value;
        }
    }
    
    public string UserData
    {
        get
        {
            return mUserData;
        }
        set
        {
            mUserData = value;
        }
    }
    
    public bool IsSelected
    {
        get
        {
            return mIsSelected;
        }
        set
        {
            // Stores the flag and mirrors it onto the glow sprite, when one is assigned.
            mIsSelected = value;
            if(mGlowSprite != null)
                mGlowSprite.SetActive(value);
        }
    }
    
    private void ProcessButton(UIImageButton button, string userData)
    {
    }
    
    /// <summary>
    /// Linear search by GameObject name; returns the first match, or null when no button has that
    /// name.
    /// </summary>
    private UIImageButton GetButton(string name)
    {
        for(int i = 0; i < mAllButtons.Count; ++i)
        {
            if(mAllButtons[i].gameObject.name == name)
                return mAllButtons[i];
        }
        return null;
    }
}
