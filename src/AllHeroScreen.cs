/*
 * Builds a hero picker with two rows of buttons. CreateHeroList splits the heroes from the hero
 * data manager into unlocked and locked lists using the player profile, and CreateHeroButtons
 * places one button per hero. Hero buttons and the fixed buttons in mAllButtons all report to
 * ProcessButton. For an unlocked hero, ProcessButton makes it the profile's menu selection and
 * opens the player store. mHeroButtonIsPressed, set there and reset in OnEnable, drives the Next
 * button's enabled state in Update. Start must run before CreateHeroList can be called, because it
 * allocates both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllHeroScreen : MonoBehaviour
{
	/// <summary>
	/// Fixed buttons, matched by GameObject name in GetButton; that name is also the data string
	/// ProcessButton receives from them.
	/// </summary>
	public List<UIImageButton> mAllButtons;

	public GameObject mRow1Pivot;

	public GameObject mRow2Pivot;

	public UISysFontLabel mNextButtonText;

	public GameObject mBottomCenterAnchor;

	public GameObject mTopAnchor;

	public GameObject mCenterAnchor;

	public GameObject mHeroButtonUnlocked;

	public GameObject mHeroButtonLocked;

	private bool mHeroButtonIsPressed;

	/// <summary>
	/// mPrevButton and mHeroIndex are the last pressed button and its index in the hero data list,
	/// or null and -1 before any press; they let the old button be deselected.
	/// </summary>
	private UIImageButton mPrevButton;

	private int mHeroIndex;

	private List<HeroDataUI> mUnlockedPlayers;

	private List<HeroDataUI> mLockedPlayers;

	private void OnEnable()
	{
		// Re-binds the top bar's back and bank handlers to this screen each time it is enabled,
		// and clears the pressed flag so Next starts disabled.
		InitUITopBar();
		FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		if (frontEndWorldMap != null)
		{
			frontEndWorldMap.CurrentScreen = FrontEndWorldMap.eScreen.AllHeroStore;
		}
		mHeroButtonIsPressed = false;
	}

	private void Start()
	{
		// Moves the top, bottom and center groups onto the shared screen anchors taken from Main.
		UIAnchor topAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		mTopAnchor.transform.position = topAnchor.gameObject.transform.position;
		UIAnchor bottomAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		mBottomCenterAnchor.transform.position = bottomAnchor.gameObject.transform.position;
		UIAnchor centerAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		mCenterAnchor.transform.position = centerAnchor.gameObject.transform.position;
		mPrevButton = null;
		mHeroIndex = -1;
		InitUITopBar();
		mUnlockedPlayers = new List<HeroDataUI>();
		mLockedPlayers = new List<HeroDataUI>();
		CreateHeroList();
		// Each fixed button passes its own GameObject name as the data string, so ProcessButton
		// handles it on the same path as hero buttons.
		for (int i = 0; i < mAllButtons.Count; i++)
		{
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}
	}

	private void Update()
	{
		UIImageButton button = GetButton("Next");
		// Next is enabled at full opacity only after an unlocked hero has been chosen, and dimmed
		// to 0.8 alpha otherwise; this is re-applied every frame.
		if (button != null)
		{
			if (mHeroButtonIsPressed)
			{
				button.isEnabled = true;
				mNextButtonText.color = new Color(0f, 0f, 0f, 1f);
			}
			else
			{
				button.isEnabled = false;
				mNextButtonText.color = new Color(0f, 0f, 0f, 0.8f);
			}
		}
	}

	public void CreateHeroList()
	{
		mUnlockedPlayers.Clear();
		mLockedPlayers.Clear();
		// Heroes with no player record, or whose record is not unlocked, go to the locked list;
		// both lists keep the data manager's order.
		for (int i = 0; i < Singleton<HdHeroDataManager>.Instance.DataList.Count; i++)
		{
			PlayerInfoData playerById = Main.Instance.playerProfile.PlayerManager.GetPlayerById(Singleton<HdHeroDataManager>.Instance.DataList[i].ObjectId);
			if (playerById != null && playerById.IsUnlocked)
			{
				if (playerById.IsUnlocked)
				{
					HeroDataUI heroDataUI = new HeroDataUI();
					heroDataUI.HeroData = Singleton<HdHeroDataManager>.Instance.DataList[i];
					heroDataUI.IsUnlocked = true;
					mUnlockedPlayers.Add(heroDataUI);
				}
			}
			else
			{
				HeroDataUI lockedHeroDataUI = new HeroDataUI();
				lockedHeroDataUI.HeroData = Singleton<HdHeroDataManager>.Instance.DataList[i];
				lockedHeroDataUI.IsUnlocked = false;
				mLockedPlayers.Add(lockedHeroDataUI);
			}
		}
		// Keeps the second row at three entries by moving heroes off the end of the unlocked list.
		// For example, with 1 locked hero, the last 2 unlocked heroes move across. Moved entries
		// keep IsUnlocked true, so they still get the unlocked prefab.
		if (mLockedPlayers.Count <= 2)
		{
			while (mLockedPlayers.Count != 3)
			{
				mLockedPlayers.Add(mUnlockedPlayers[mUnlockedPlayers.Count - 1]);
				mUnlockedPlayers.RemoveAt(mUnlockedPlayers.Count - 1);
			}
		}
		CreateHeroButtons(0, mUnlockedPlayers, mRow1Pivot);
		CreateHeroButtons(mUnlockedPlayers.Count, mLockedPlayers, mRow2Pivot);
	}

	private void CreateHeroButtons(int startIndex, List<HeroDataUI> players, GameObject rootObject)
	{
		// Centres the row on the pivot, 180 units apart. For 3 heroes, startX = (-3 + 1) * 90 =
		// -180, which gives x = -180, 0 and 180.
		Vector3 spacing = new Vector3(180f, 0f, 0f);
		int count = players.Count;
		float startX = (float)(-count + 1) * (spacing.x / 2f);
		Vector3 localPosition = new Vector3(startX, 0f, -2f);
		for (int i = 0; i < count; i++)
		{
			GameObject heroButton = ((!players[i].IsUnlocked) ? (Object.Instantiate(mHeroButtonLocked) as GameObject) : (Object.Instantiate(mHeroButtonUnlocked) as GameObject));
			heroButton.SetActive(true);
			HeroItemUI heroItemUI = heroButton.GetComponent<HeroItemUI>();
			if (heroItemUI != null)
			{
				heroItemUI.HeroData = players[i].HeroData;
				heroItemUI.DisableAllRules();
				heroItemUI.SetStatusOfLockIcon();
			}
			UIImageButton imageButton = heroButton.GetComponentInChildren<UIImageButton>();
			if (imageButton != null)
			{
				// The button is named after the hero's ObjectId and passes it as data, which
				// ProcessButton uses to look the hero up.
				imageButton.name = players[i].HeroData.ObjectId;
				imageButton.SetOnReleased(ProcessButton, players[i].HeroData.ObjectId);
			}
			heroButton.transform.parent = rootObject.transform;
			heroButton.transform.localPosition = localPosition;
			heroButton.transform.localScale = Vector3.one;
			localPosition += spacing;
		}
	}

	private void ProcessButton(UIImageButton button, string data)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		switch (data)
		{
		default:
		{
			// heroIndex is the hero's position in the data list, or -1 when no ObjectId matches
			// the data string.
			int heroIndex = -1;
			for (int i = 0; i < Singleton<HdHeroDataManager>.Instance.DataList.Count; i++)
			{
				if (Singleton<HdHeroDataManager>.Instance.DataList[i].ObjectId == data)
				{
					heroIndex = i;
					break;
				}
			}
			HeroData dataById = Singleton<HdHeroDataManager>.Instance.GetDataById(data);
			PlayerInfoData playerById = Main.Instance.playerProfile.PlayerManager.GetPlayerById(dataById.ObjectId);
			// Only an unlocked hero is selected and opens the store panel; the recommendation
			// system is turned off there so the chosen hero is shown.
			if (playerById != null && playerById.IsUnlocked)
			{
				Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu = playerById;
				mHeroButtonIsPressed = true;
				button.Selected = true;
				FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
				if (frontEndWorldMap != null)
				{
					frontEndWorldMap.WorldMapUIManager.DestroyTOS();
					PlayerStoreUI playerStoreUI = frontEndWorldMap.GotoStorePanel();
					playerStoreUI.IgnoreRecommendationSystem = true;
					frontEndWorldMap.CurrentScreen = FrontEndWorldMap.eScreen.PlayerStore;
				}
			}
			else
			{
				mHeroButtonIsPressed = false;
				button.Selected = false;
			}
			// The previous button is deselected only when a different hero index is pressed, so
			// pressing the same hero again leaves it selected.
			if (mPrevButton != null && mHeroIndex != heroIndex)
			{
				mPrevButton.Selected = false;
			}
			mPrevButton = button;
			mHeroIndex = heroIndex;
			break;
		}
		}
	}

	private void InitUITopBar()
	{
		Main.Instance.UITopBar.SetStatusForBackButton(true);
		Main.Instance.UITopBar.SetBackButtonDelegate(ProcessBackButton);
		Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBankButton);
	}

	private void ProcessBackButton(UIImageButton button, string userData)
	{
		FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		frontEndWorldMap.WorldMapUIManager.DestroyTOS();
	}

	private void ProcessBankButton(UIImageButton button, string userData)
	{
		// Clears the multiplayer-event flag, hides the TOS view and opens the store panel in its
		// bank state.
		Main.Instance.IsLastMapAMultiplayerEvent = false;
		FrontEndWorldMap frontEndWorldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		frontEndWorldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
		frontEndWorldMap.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
	}

	private UIImageButton GetButton(string name)
	{
		for (int i = 0; i < mAllButtons.Count; i++)
		{
			if (mAllButtons[i].gameObject.name == name)
			{
				return mAllButtons[i];
			}
		}
		return null;
	}
}
