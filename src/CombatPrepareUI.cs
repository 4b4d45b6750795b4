/*
 * Shows the panel shown before a battle, with the battle's rewards, title and description, and a
 * Fight button that starts combat. Start places the panel's groups on the screen anchors, then
 * hides the panel. Show and Hide change visibility only while mIsActive is true. OnFightButton
 * clears that flag, so the panel stays as it is until Restart sets it again.
 */
using System;
using System.Text;
using UnityEngine;

public class CombatPrepareUI : MonoBehaviour
{
	public GameObject mBottomRightObjects;

	public GameObject mBottomLeftObjects;

	public GameObject mBottomCenterObjects;

	public GameObject mTopCenterObjects;

	public UIImageButton mFightButton;

	public UISysFontLabel mSCRewardData;

	public UISysFontLabel mHCRewardData;

	public GameObject mUnlockedHeroRoot;

	public GameObject mHCRoot;

	public UISysFontLabel mUnlockedHeroName;

	public GameObject mRewardRoot;

	public UISysFontLabel mStoryTitle;

	public UISysFontLabel mStoryText;

	/// <summary>
	/// Gate for Show and Hide; it is cleared once the fight starts and set again by Restart.
	/// </summary>
	private bool mIsActive;

	private void Start()
	{
		mFightButton.SetOnReleased(OnFightButton, string.Empty);
		UIAnchor bottomRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		UIAnchor bottomLeftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		UIAnchor bottomAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		UIAnchor topAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		mTopCenterObjects.transform.position = topAnchor.gameObject.transform.position;
		mBottomLeftObjects.transform.position = bottomLeftAnchor.gameObject.transform.position;
		mBottomCenterObjects.transform.position = bottomAnchor.gameObject.transform.position;
		mBottomRightObjects.transform.position = bottomRightAnchor.gameObject.transform.position;
		gameObject.SetActive(false);
		mIsActive = true;
	}

	public void Restart()
	{
		mIsActive = true;
	}

	public void Show()
	{
		if (mIsActive)
		{
			gameObject.SetActive(true);
		}

		// Missions other than the generic type show the last open battle's reward; generic
		// missions show the current battle's. The labels are filled even when mIsActive is false.
		if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType != eMissionType.GenericMission)
		{
			SetReward(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().GetLastOpenBattle());
		}
		else
		{
			SetReward(Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentBattle);
		}
	}

	public void Hide()
	{
		if (mIsActive)
		{
			gameObject.SetActive(false);
		}
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	private void SetReward(Battle battle)
	{
		// Fighting pit battles hide the whole reward group. Contract fights take their soft
		// currency from the next stage reward and keep the battle's hard currency.
		if (battle.ParentMission.CurrentMissionData.MissionType != eMissionType.FightingPit)
		{
			mRewardRoot.SetActive(true);
			HdReward reward = battle.BattleData.Reward;
			int softCurrency = reward.SoftCurrency;
			int hardCurrency = reward.HardCurrency;
			if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
			{
				softCurrency = Singleton<HdContractFightEventDataManager>.Instance.GetNextStageRewardSC();
			}
			// A zero or negative amount empties the soft currency label and hides the hard
			// currency group.
			if (softCurrency > 0)
			{
				mSCRewardData.Text = HdUtils.GetStringForCostAmount(softCurrency);
				mSCRewardData.ForceUpdate = false;
			}
			else
			{
				mSCRewardData.Text = string.Empty;
				mSCRewardData.ForceUpdate = false;
			}
			if (hardCurrency > 0)
			{
				mHCRoot.SetActive(true);
				mHCRewardData.Text = HdUtils.GetStringForCostAmount(hardCurrency);
				mHCRewardData.ForceUpdate = false;
			}
			else
			{
				mHCRoot.SetActive(false);
			}
			// A non-empty hero id in the reward shows that hero's icon and localized display name.
			if (!string.IsNullOrEmpty(reward.HeroName))
			{
				mUnlockedHeroRoot.SetActive(true);
				HeroData heroData = Singleton<HdHeroDataManager>.Instance.GetDataById(reward.HeroName);
				HeroItemUI heroItemUI = mUnlockedHeroRoot.GetComponentInChildren<HeroItemUI>();
				if (heroItemUI != null)
				{
					heroItemUI.HeroData = heroData;
				}
				mUnlockedHeroName.Text = LocaleManager.GetString(heroData.DisplayName);
				mUnlockedHeroName.ForceUpdate = false;
			}
			else
			{
				mUnlockedHeroRoot.SetActive(false);
				mUnlockedHeroName.Text = string.Empty;
				mUnlockedHeroName.ForceUpdate = false;
			}
		}
		else
		{
			mRewardRoot.SetActive(false);
		}
		mStoryTitle.gameObject.SetActive(true);
		// The title is set only for the four listed mission types; any other type keeps the
		// previous title text.
		if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.StoryMission)
		{
			mStoryTitle.Text = LocaleManager.GetString("story_mission");
		}
		else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.GenericMission)
		{
			mStoryTitle.Text = LocaleManager.GetString("champions_quest");
		}
		else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.FightingPit)
		{
			mStoryTitle.Text = LocaleManager.GetString("fighting_pit");
		}
		else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
		{
			mStoryTitle.Text = LocaleManager.GetString("sword_for_hire");
		}
		// Story and fighting pit battles use their own description key; contract fights use one
		// fixed key, and every other type falls back to another.
		if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.StoryMission || battle.ParentMission.CurrentMissionData.MissionType == eMissionType.FightingPit)
		{
			mStoryText.Text = LocaleManager.GetString(battle.BattleData.Description);
		}
		else if (battle.ParentMission.CurrentMissionData.MissionType == eMissionType.ContractFight)
		{
			mStoryText.Text = LocaleManager.GetString("contractfight1desc");
		}
		else
		{
			mStoryText.Text = LocaleManager.GetString("sword_for_hire_desc");
		}
		mStoryText.ForceUpdate = false;
	}

	public void ProcessAndroidButton(UIImageButton button, string userData)
	{
		OnFightButton(button, userData);
	}

	private void OnFightButton(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		// Hide runs while mIsActive is still true, so the panel really is hidden before the flag
		// is cleared and combat begins.
		Hide();
		CombatController.Instance.GeneralEffectsController.Flash();
		CombatController.Instance.CombatStart();
		mIsActive = false;
	}
}
