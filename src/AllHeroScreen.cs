using System.Collections.Generic;
using UnityEngine;

public class AllHeroScreen : MonoBehaviour
{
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

	private UIImageButton mPrevButton;

	private int mHeroIndex;

	private List<HeroDataUI> mUnlockedPlayers;

	private List<HeroDataUI> mLockedPlayers;

	private void OnEnable()
	{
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
		UIAnchor uIAnchorBySide = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		mTopAnchor.transform.position = uIAnchorBySide.gameObject.transform.position;
		UIAnchor uIAnchorBySide2 = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		mBottomCenterAnchor.transform.position = uIAnchorBySide2.gameObject.transform.position;
		UIAnchor uIAnchorBySide3 = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		mCenterAnchor.transform.position = uIAnchorBySide3.gameObject.transform.position;
		mPrevButton = null;
		mHeroIndex = -1;
		InitUITopBar();
		mUnlockedPlayers = new List<HeroDataUI>();
		mLockedPlayers = new List<HeroDataUI>();
		CreateHeroList();
		for (int i = 0; i < mAllButtons.Count; i++)
		{
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}
	}

	private void Update()
	{
		UIImageButton button = GetButton("Next");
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
				HeroDataUI heroDataUI2 = new HeroDataUI();
				heroDataUI2.HeroData = Singleton<HdHeroDataManager>.Instance.DataList[i];
				heroDataUI2.IsUnlocked = false;
				mLockedPlayers.Add(heroDataUI2);
			}
		}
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
		Vector3 vector = new Vector3(180f, 0f, 0f);
		int count = players.Count;
		float num = (float)(-count + 1) * (vector.x / 2f);
		Vector3 localPosition = new Vector3(num, 0f, -2f);
		for (int i = 0; i < count; i++)
		{
			GameObject gameObject = null;
			gameObject = ((!players[i].IsUnlocked) ? (Object.Instantiate(mHeroButtonLocked) as GameObject) : (Object.Instantiate(mHeroButtonUnlocked) as GameObject));
			gameObject.SetActive(true);
			HeroItemUI component = gameObject.GetComponent<HeroItemUI>();
			if (component != null)
			{
				component.HeroData = players[i].HeroData;
				component.DisableAllRules();
				component.SetStatusOfLockIcon();
			}
			UIImageButton uIImageButton = gameObject.GetComponentInChildren<UIImageButton>();
			if (uIImageButton != null)
			{
				uIImageButton.name = players[i].HeroData.ObjectId;
				uIImageButton.SetOnReleased(ProcessButton, players[i].HeroData.ObjectId);
			}
			gameObject.transform.parent = rootObject.transform;
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localScale = Vector3.one;
			localPosition += vector;
		}
	}

	private void ProcessButton(UIImageButton button, string data)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		switch (data)
		{
		default:
		{
			int num = -1;
			for (int i = 0; i < Singleton<HdHeroDataManager>.Instance.DataList.Count; i++)
			{
				if (Singleton<HdHeroDataManager>.Instance.DataList[i].ObjectId == data)
				{
					num = i;
					break;
				}
			}
			HeroData dataById = Singleton<HdHeroDataManager>.Instance.GetDataById(data);
			PlayerInfoData playerById = Main.Instance.playerProfile.PlayerManager.GetPlayerById(dataById.ObjectId);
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
			if (mPrevButton != null && mHeroIndex != num)
			{
				mPrevButton.Selected = false;
			}
			mPrevButton = button;
			mHeroIndex = num;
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
