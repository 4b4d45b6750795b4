/*
 * Shows the three current challenges on a pre-result or world-map screen, drives the "Collect"
 * slide-out animation and refreshes the list when the challenge timer runs out. Start wires every
 * button to ProcessButtons, caches the tweens and starting positions of the old and new challenge
 * rows, fills the old rows and picks which buttons are visible. Pressing Collect plays the old
 * rows' tweens, and the last one calls UpdateChallenge, which collects the reward and then either
 * fills and animates the new rows or closes the screen. Update redraws the countdown each frame
 * and rebuilds the list once when it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreResultChallengeScreen : MonoBehaviour
{
	private const int NUMBER_OF_CHALLENGE = 3;
	private const string DESCRIPTION = "data";
	private const string AUX_DATA = "auxData";
	private const string REWARD_TEXT = "RewardText";
	private const string BACKGROUND = "bg";
	private const string STATUS = "status";

	/// <summary>
	/// Three row objects each, matched by index to the challenges in CurrentChallengeSet; each
	/// needs a TweenPosition component and the named child objects looked up in
	/// CreateAllChallenges.
	/// </summary>
	public List<GameObject> mOldChallengeList;
	public List<GameObject> mNewChallengeList;

	/// <summary>
	/// Buttons are found by their GameObject name, which is also passed as userData to
	/// ProcessButtons, so names must be exactly "Next", "Close" or "Collect".
	/// </summary>
	public List<UIImageButton> mAllButtons;
	public UISysFontLabel mHardCurrencyText;
	public UISysFontLabel mTime;
	public GameObject mBackgroundBlocker;
	
	
	public GameObject mHardCurrencyImage;
	
	/// <summary>
	/// Set on any frame where time remains, so that the zero-time rebuild in Update happens once
	/// per countdown and not on a screen opened with the timer already at zero.
	/// </summary>
	private bool mTimerIsNotZeroAtBeginning;
	private bool mIsResultScreen;
	private float mCurrentTime;
	
	
	/// <summary>
	/// Indices 0 to 2 hold the old rows' tweens and 3 to 5 the new rows', in list order;
	/// mInitialPositions uses the same layout.
	/// </summary>
	private TweenPosition[] mAllTweenAnimation;
	private Vector3[] mInitialPositions;
	
	// Use this for initialization
	void Start ()
	{
		for(int i= 0; i<mAllButtons.Count; ++i)
		{
			mAllButtons[i].SetOnReleased(ProcessButtons, mAllButtons[i].gameObject.name);
		}

		// These arrays must exist before CreateChallengeList fills them.
		mAllTweenAnimation = new TweenPosition[NUMBER_OF_CHALLENGE * 2];
		mInitialPositions = new Vector3[NUMBER_OF_CHALLENGE * 2];
		
		CreateChallengeList();    
		
		// IsResultScreen has to be set before Start runs, since button visibility and the blocker
		// both read it here.
		SetStateOfButtons();
		
		// blocker for preventing button clicks until result screen processing is complete 
		mBackgroundBlocker.SetActive(!mIsResultScreen);

        if (CombatController.Instance != null)
            CombatController.Instance.GameplaySounds.OnChallengeScreen();
	}
	
	/// <summary>
	/// A pending reward shows only Collect; otherwise the result screen shows Next and the world
	/// map shows Close. GetButton gives null for a missing name, so all three named buttons must be
	/// present.
	/// </summary>
	public void SetStateOfButtons()
	{
		if(Main.Instance.playerProfile.ChallengeSystem.IsRewardAvailable)
		{
			GetButton("Next").gameObject.SetActive(false);
			GetButton("Close").gameObject.SetActive(false);
			GetButton("Collect").gameObject.SetActive(true);
		}
		else
		{
			GetButton("Next").gameObject.SetActive(mIsResultScreen);
			GetButton("Close").gameObject.SetActive(!mIsResultScreen);
			GetButton("Collect").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Also called from Update on timer expiry, after ResetPositions has moved the rows back; Reset
	/// and disabling keep the tweens from playing until Collect enables them.
	/// </summary>
	public void CreateChallengeList()
	{
		for(int i=0; i<3; ++i)
		{
			mInitialPositions[i] = mOldChallengeList[i].gameObject.transform.position;
			
			mAllTweenAnimation[i] = mOldChallengeList[i].GetComponent<TweenPosition>();
			mAllTweenAnimation[i].enabled=false;
			mAllTweenAnimation[i].Reset();
		}

		for(int i=0; i<3; ++i)
		{
			mInitialPositions[3+i] = mNewChallengeList[i].gameObject.transform.position;
			
			mAllTweenAnimation[3+i] = mNewChallengeList[i].GetComponent<TweenPosition>();
			mAllTweenAnimation[3+i].enabled=false;
			mAllTweenAnimation[3+i].Reset();
		}  

		CreateAllChallenges(mOldChallengeList);
	} 
	
	public void ResetPositions()
	{ 
		for(int i=0; i<3; ++i)
		{
			mOldChallengeList[i].gameObject.transform.position = mInitialPositions[i];
		}
		for(int i=0; i<3; ++i)
		{
			mNewChallengeList[i].gameObject.transform.position = mInitialPositions[3+i];
		}
	} 
	
	void Update()
	{

		if (this.gameObject != null && mTime != null)
		{
			TimeSpan target = Main.Instance.playerProfile.ChallengeSystem.TargetTime;
        	// Time elapsed since the previous challenge set, taken off the target below: a 1 hour
        	// target with 20 minutes elapsed shows 00:40:00.
        	TimeSpan previous = Main.Instance.playerProfile.ChallengeSystem.CurrentTime - Main.Instance.playerProfile.ChallengeSystem.PreviousTime;
			string text = LocaleManager.GetString("time_left");
			
			target -=  previous;
			if (target.Ticks > 0)
			{
				string time = string.Format("{0:00}:{1:00}:{2:00}",target.Hours,target.Minutes,target.Seconds);
				text = text + " " + time;
				mTimerIsNotZeroAtBeginning = true;
			}
			else
			{
				text += " 00:00:00";
				if(mTimerIsNotZeroAtBeginning)
				{
					ResetPositions();
					CreateChallengeList();
					SetStateOfButtons();
					mTimerIsNotZeroAtBeginning = false;
				}
			}
			// When the challenge system is ignored, the label shows dashes in place of any
			// countdown.
			if(Main.Instance.playerProfile.ChallengeSystem.IgnoreSystem)
			{
                  text = "--:--:--";
			}

			mTime.Text = text;
			mTime.ForceUpdate = false;
		}
	}
	
	void OnDestroy()
	{

	}
	
	/// <summary>
	/// Runs as the onFinished callback of the last old-row tween. If challenges remain after
	/// collecting, the new rows are filled and their tweens 3 to 3+Count-1 are played; with none
	/// left the current screen is closed, and on the world map a popup follows.
	/// </summary>
	public void UpdateChallenge(UITweener tween)
	{
		Main.Instance.playerProfile.ChallengeSystem.OnPressCollectButton();
		
		if(Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count > 0)
		{
			GetButton("Collect").gameObject.SetActive(false);
			GetButton("Next").gameObject.SetActive(mIsResultScreen);
			GetButton("Close").gameObject.SetActive(!mIsResultScreen);
			
			CreateAllChallenges(mNewChallengeList);
			for(int i=NUMBER_OF_CHALLENGE; i<Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count+NUMBER_OF_CHALLENGE; ++i)
			{
				mAllTweenAnimation[i].enabled=true;
			}   

		}
		else
		{
			if(mIsResultScreen)
				Main.Instance.PreResultScreenUIManager.DestroyTOS();
			else
			{
				FrontEndWorldMap tCurrentGameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;

				if(tCurrentGameMode != null)
				{
					tCurrentGameMode.WorldMapUIManager.DestroyTOS();
					ShowPopUp();
				}
			}
		}
	}
	
	private void ShowPopUp()
	{
		PopUpTwoButton tScript = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
		tScript.SetTitle(LocaleManager.GetString("TextFeedbackQuest"));
		string tBattleEndReason = LocaleManager.GetString("no_challenge"); 
		tScript.SetUserText(tBattleEndReason);

		tScript.SetDelegates(OnOkButtonPressed, null ,null, null);
	}
	private void OnOkButtonPressed(object userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
		Main.Instance.GamePlayUIManager.DestroyTOS();
	}
	
	public  bool  IsResultScreen
	{
		get { return mIsResultScreen; }
		set { mIsResultScreen = value; }
	}
	
	/// <summary>
	/// Hides every row, then shows and fills one row per challenge, so a set of two leaves the
	/// third row hidden. Labels are found by child name and each is updated only if found.
	/// </summary>
	private void CreateAllChallenges(List<GameObject> objectList)
	{
		for(int i=0; i<objectList.Count; ++i)
		{
			objectList[i].SetActive(false);
		}

		for(int i=0; i<Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count; ++i)
		{
			objectList[i].SetActive(true);
			GameObject tObject = objectList[i];
			
			
			UISysFontLabel tDesc = HdGameObjectUtils.FindChildRecursively(tObject, DESCRIPTION).GetComponent<UISysFontLabel>();
			if(tDesc != null)
			{
				tDesc.Text = Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].GetDescription();
				tDesc.ForceUpdate = false;
			}
			
			
			UISysFontLabel tAuxData = HdGameObjectUtils.FindChildRecursively(tObject, AUX_DATA).GetComponent<UISysFontLabel>();
			if(tAuxData != null)
			{
				tAuxData.Text = Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].GetDebugData();
				tAuxData.ForceUpdate = false;
			}
			
			
			UISysFontLabel tRewardText = HdGameObjectUtils.FindChildRecursively(tObject, REWARD_TEXT).GetComponent<UISysFontLabel>();
			if(tRewardText != null)
			{
				HdReward tReward = Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].GetData().Reward;
				int amount = tReward.HardCurrency;
				UISprite tBackground = HdGameObjectUtils.FindChildRecursively(tObject, BACKGROUND).GetComponent<UISprite>();
				// Skill challenges get a green background and others white; the value put in
				// amount is not shown on any label.
				if(Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].GetData().IsSkillChallenge)
				{	
					amount = amount * 2;
					if(tBackground != null)
					{
						tBackground.color = new Color(0,1,0,1);
					}
				}
				else
				{
					if(tBackground != null)
					{
						tBackground.color = new Color(1,1,1,1);
					}
				}
				
				// Shows soft currency scaled by labour index plus one: 50 soft currency at labour
				// index 2 shows "150".
				tRewardText.Text = (tReward.SoftCurrency * (Main.Instance.playerProfile.LabourManager.CurrentLabourIndex+1)).ToString();
				tRewardText.ForceUpdate = false;
			}
			
			
			GameObject tStatus = HdGameObjectUtils.FindChildRecursively(tObject, STATUS);
			if(tStatus != null)
			{
				// The status child is only hidden here, never shown, so it keeps whatever active
				// state the row already had for completed challenges.
				if(Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].AchievementCompleted == false)
				{
					tStatus.SetActive(false);
				}
			}
		
			// Completed challenges are marked as shown only on the result screen.
			if(mIsResultScreen && Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].AchievementCompleted)
			{
				Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet[i].ShowedToPlayer = true;
			}
		}

		mHardCurrencyText.Text = string.Format(LocaleManager.GetString("challenge_hc_text"),Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count, 
			Main.Instance.playerProfile.ChallengeSystem.HardCurrencyCanBeRewarded());
		mHardCurrencyText.ForceUpdate = false;
		
		StartCoroutine(SetHardCurrencyImage());
	}
	
	/// <summary>
	/// After a 0.05 second wait, puts the image just right of the label using the label's scale:
	/// local x 10 with scale x 80 gives 10 + 40 + 2 = 52.
	/// </summary>
	IEnumerator SetHardCurrencyImage()
	{
		yield return new WaitForSeconds(0.05f);
		
		Vector3 targetposition = mHardCurrencyText.gameObject.transform.localPosition;
		targetposition.x = targetposition.x + ((mHardCurrencyText.gameObject.transform.localScale.x)/2 + 2);
		mHardCurrencyImage.gameObject.transform.localPosition = targetposition;
	}
	
	/// <summary>
	/// Only the three known button names are forwarded; any other userData is ignored.
	/// </summary>
	public void ProcessAndroidButton(UIImageButton button, string userData)
    {
        switch (userData)
        {
            case "Next":
                ProcessButtons(button, userData);
                break;

            case "Collect":
                ProcessButtons(button, userData);
                break;

            case "Close":
                ProcessButtons(button, userData);
                break;
                

            default:
                break;
		}
    }
	
	private void ProcessButtons(UIImageButton button, string userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

        switch (userData)
        {
            case "Next":
				Main.Instance.PreResultScreenUIManager.DestroyTOS();
                break;

            case "Collect":
				// Only the tween of the last filled row gets the callback, so with two challenges
				// tweens 0 and 1 play and tween 1's finish triggers UpdateChallenge.
				mAllTweenAnimation[Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count-1].onFinished = UpdateChallenge;
				for(int i=0; i<Main.Instance.playerProfile.ChallengeSystem.CurrentChallengeSet.Count; ++i)
				{
					mAllTweenAnimation[i].enabled=true;
				}
                break;
				
				
				case "Close":
				FrontEndWorldMap tCurrentGameMode = Main.Instance.CurrentGameMode as FrontEndWorldMap; 
				if(tCurrentGameMode != null)
				{
					tCurrentGameMode.WorldMapUIManager.DestroyTOS();
				}  
                break;

            default:
                break;
        }
    }
    


	private UIImageButton GetButton(string name)
    {
		for(int i= 0; i<mAllButtons.Count; ++i)
		{
			if(mAllButtons[i].gameObject.name == name)
				return mAllButtons[i];
		}
        return null;
    }
	
}
