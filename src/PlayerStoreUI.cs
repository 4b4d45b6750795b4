/*
 * Runs the hero equipment store screen. The player pages between armour, weapon and block items
 * for the hero chosen in the menu, previews each item on the 3D model, and buys, upgrades or
 * equips it. Start and OnEnable wire the top-bar buttons, spawn the background, camera and model,
 * and call OnPageChange; OnPageChange rebuilds the item grid through InitializeItems and selects a
 * default item. An item tap goes through ProcessItemButtonReleased to AttachItem, or to the bundle
 * download path first, and SetDetailOfItem derives mItemState, which SetTextForItemButton turns
 * into banner, buttons and prices. Update polls model loading, idle animations and the download
 * bar. Leaving the screen must undo previews through RemoveAttachedItems or
 * GotoBackToPreviousWorldMapUI before Destroy clears mSelectedHeroData, because those reverts read
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PlayerStoreUI : MonoBehaviour
{
	public GameObject mHeroStatsPanel = null;

	/// <summary>
	/// Edge and corner panels. Start moves each one to the world position of the matching UIAnchor
	/// side, so they follow the screen layout rather than where they were placed in the scene.
	/// </summary>
	public GameObject mLeftPanel = null;
	public GameObject mRightPanl = null;
	public GameObject mTopPanel = null;
	public GameObject mBottomPanel = null;
	public GameObject mLeftBottomPanel = null;
	public GameObject mRightBottomPanel = null;
	public GameObject mTopRightPanel = null;
	public GameObject mTopLeftPanel = null;
	public GameObject mBottomPanelBackground = null;

	/// <summary>
	/// Banner label whose text SetTextForItemButton sets for each item state: equipped, owned,
	/// upgrade, buy, or blank for beyond-level.
	/// </summary>
	public UISysFontLabel mStatusTextOnBanner = null;
	public UISysFontLabel mItemStatusButtonText =null ;

	public UISysFontLabel mNameText = null;

	/// <summary>
	/// Stat rows, each expected to carry a PlayerStatsUI. SetHeroStats, SetDetailOfItem,
	/// SetStatusOfMaxInfo and SetHighlight all address them, and SetHighlight tells them apart by
	/// GameObject name.
	/// </summary>
	public GameObject mHealthStatsObject = null;
	public GameObject mAttackStatsObject = null;
	public GameObject mStaminaStatsObject = null;

	public UISysFontLabel mMaxTitle = null;

	//buy panel
	public UISysFontLabel mHCText = null;
	/// <summary>
	/// Price labels that SetTextForItemButton fills from the item Cost, formatted by
	/// HdUtils.GetStringForCostAmount.
	/// </summary>
	public UISysFontLabel mSCText = null;
	/// <summary>
	/// SetStatusForBuyItem shows and hides these together. It hides the soft-currency panel and the
	/// "or" panel again when a price has no soft-currency part but does have a hard-currency one.
	/// </summary>
	public GameObject mHCBuyPanel = null;
	public GameObject mSCBuyPanel = null;
	public GameObject mOrOptionPanel = null;

	//item status
	public GameObject mItemStatusBG = null;
	/// <summary>
	/// Title and description lines of the item status area. They are cleared on each page setup and
	/// rewritten for each state.
	/// </summary>
	public UISysFontLabel mItemTitle = null;
	public UISysFontLabel mItemStatusDesc = null;

	/// <summary>
	/// Page and action buttons from the scene. Each button's GameObject name is both its userData
	/// in ProcessButton and the key GetButton searches for, so renaming one in the scene detaches
	/// its handler without any error.
	/// </summary>
	public List<UIImageButton> mAllButtons;

	//item details
	public GameObject mItemAnchorPoint = null;
	public GameObject mItem = null;

	//landing point for grids
	public GameObject mGridRootPoint = null;

	/// <summary>
	/// Parent of the item buttons and holder of the UIGrid. DragToSelectedItem indexes its children
	/// in the same order as mAllItems.
	/// </summary>
	public GameObject mGridPoint = null;

	//item changed for grids
	PlayerStoreUI.PageID mPreviousPageID = PlayerStoreUI.PageID.None;
	/// <summary>
	/// mPreviousPageID and mPageID together choose the camera blend in PlayHeroCameraAnimation.
	/// ProcessButton copies the current page into the previous one before switching.
	/// </summary>
	PlayerStoreUI.PageID mPageID = PlayerStoreUI.PageID.None;

	/// <summary>
	/// Template that AddToGrid clones once per grid entry; each clone copies its local scale.
	/// </summary>
	public GameObject mItemButton = null;
	public GameObject mButtonText = null;
	public GameObject mStatusButtonLable = null;

	//attack rule parent
	public GameObject mAttackRuleParent = null;
	/// <summary>
	/// The rule parents carry StatusOfRule components. They also serve as anchors for the hint box
	/// and for the purchase particle effect.
	/// </summary>
	public GameObject mStaminaRuleParent = null;
	public GameObject mHealthRuleParent = null;
	/// <summary>
	/// A single shared hint box. ShowHints moves it to whichever rule parent asked for it and
	/// toggles it.
	/// </summary>
	public GameObject mHintsObject = null;

	/// <summary>
	/// Hero being edited, taken from PlayerSelectedInMenu in Start. Destroy sets it to null, and
	/// several per-frame methods return early when it is null.
	/// </summary>
	PlayerInfoData mSelectedHeroData = null;
	/// <summary>
	/// Count acts as the not-yet-classified value. SetDetailOfItem re-derives the state on every
	/// call except while it is Upgrade, which is kept until other code assigns a new state.
	/// </summary>
	ItemState mItemState = ItemState.Count;

	/// <summary>
	/// Page that Start opens. Awake sets Armour and GotoScreenByProperty may override it. Only
	/// Start reads this field; OnEnable reopens on Armour.
	/// </summary>
	PageID mRequiredPageId = PageID.None;

	/// <summary>
	/// One entry per grid button, in grid order, pairing each button object with its item ObjectID.
	/// </summary>
	List<ScrollItemData> mAllItems = null;

	ItemData mSelectedItemData = null;
	/// <summary>
	/// Upgrade level being shown: the owned level after a tap, or the owned level plus one while an
	/// upgrade is previewed.
	/// </summary>
	int mSelectedItemUpgradeLevel = 0;

	/// <summary>
	/// Index of the hint last shown (0 attack, 1 health, 2 stamina), or -1 for none. A second tap
	/// on the same rule button toggles the box instead of redrawing it.
	/// </summary>
	int mPrevId = -1;

	/// <summary>
	/// Item button highlighted by SetToDefaultSelectedItem or by the last item tap. It is
	/// deselected when the default selection moves to another button.
	/// </summary>
	private UIImageButton mPreviousClickedItemButton = null;
	/// <summary>
	/// Root page button currently selected. OnPageChange deselects it when a different root button
	/// takes over.
	/// </summary>
	private UIImageButton mPrevRootButton = null;

	private CameraController mPlayerCameraController=null;

	/// <summary>
	/// Item that was equipped in the slot before the current preview. RemoveAttachedItems restores
	/// it as the selection and re-equips it.
	/// </summary>
	private ItemData mPreviousEquippedItem = null;
	/// <summary>
	/// Non-null once a selection has been made on the page. RemoveAttachedItems reverts previews
	/// only when it is set.
	/// </summary>
	private ItemData mPreviousSelectedItem = null;

	/// <summary>
	/// ObjectID of the last tapped item; tapping it again returns at once. SetToDefaultSelectedItem
	/// also writes it, so a tap on the default item is ignored too.
	/// </summary>
	private string mPrevUserData = string.Empty;

	public GameObject mEquipIcon = null;
	public GameObject mOwnedIcon = null;
	public GameObject mUpgradeIcon = null;
	public GameObject mEquipAndOwnBG = null;

	public GameObject mUpgradeRoot = null;
	public UISysFontLabel mUpgradeName = null;
	public GameObject mParticleEmitter = null;

	/// <summary>
	/// Damage carried through equipment changes, computed as TotalHp minus CurrentHp. Example: 120
	/// total and 90 current give 30. If GetPreCalculatedHealth then returns 150,
	/// RemoveAttachedItems sets mCurrentHealth to 150 - 30 = 120.
	/// </summary>
	private float mBaseHealthDifference;
	/// <summary>
	/// Destroy writes this back to CurrentHp, so the hero leaves the store with the health computed
	/// here.
	/// </summary>
	private float mCurrentHealth;
	/// <summary>
	/// Cleared in each page setup. When it is set, ResetCharacter rebuilds the model on the Armour
	/// page.
	/// </summary>
	private bool mUpgardePageVisited;
	/// <summary>
	/// Armour equipped when the Armour page, or the last armour preview, was set up. ResetCharacter
	/// compares it with the selected item to decide whether the model must be rebuilt.
	/// </summary>
	private ItemData mEquippedItemInArmorPage = null;

	private Vector3 mDragPositionForRoot;
	private Vector3 mDragPositionForItems;

	/// <summary>
	/// Set while any touch is down. From then on, each frame with no touches re-applies the
	/// selection highlights through SetProperSelectedItem.
	/// </summary>
	private bool mIsTouched = false;

	#region enum

	/// <summary>
	/// Store pages. Shield is the block page for WeaponAndShield heroes and Defender is the block
	/// page for every other fight style. OnPageChange has no setup for None.
	/// </summary>
	public enum PageID
	{
		Armour,
		Shield,
		Defender,
		Weapons,
		None,
	}

	public enum LeftPanelItemStatus
	{
		Active,
		Deactive,
	}
	#endregion

	#region Monobehaviour methods
	/// <summary>
	/// Unity runs this before Start, so a GotoScreenByProperty call made between the two overrides
	/// the Armour default.
	/// </summary>
	private void Awake()
	{
		mPreviousPageID = PageID.None;
		mPageID = mRequiredPageId = PageID.Armour;
	}

	// Use this for initialization
	void Start () 
	{
		// While loading, UpdateUIAnimation waits for the bundle and the model, and OnPageChange
		// skips the camera transition.
		mIsLoading = true;

		// analytics event - entering store; levelNumber; heroID; musicPlaying
		AnalyticsEvents.EnteredStore();

		// Binds the shared top bar to this screen; OnEnable binds the same handlers again on later
		// activations.
		Main.Instance.UITopBar.SetBackButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessBackButton));
		Main.Instance.UITopBar.SetBankButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessBankButton));
		
		Main.Instance.UITopBar.SetMapButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessMapButton));
		Main.Instance.UITopBar.SetStatusForMapButton(true);
		mGridRootPoint.SetActive(true);

		mAllItems = new List<ScrollItemData>();
		// Every button reports its own GameObject name to ProcessButton as userData.
		for (int id = 0; id < mAllButtons.Count; id++)
		{
			mAllButtons[id].SetOnReleased(ProcessButton, mAllButtons[id].gameObject.name);
		}

		// Snaps each panel to the world position of the matching screen anchor.
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		mTopPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		mBottomPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		mRightPanl.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left);
		mLeftPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		mLeftBottomPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		mRightBottomPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopRight);
		mTopRightPanel.transform.position = anchor.gameObject.transform.position;

		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
		mTopLeftPanel.transform.position = anchor.gameObject.transform.position;
		
		mSelectedItemData = null;
		mPreviousEquippedItem = null;
		mPreviousSelectedItem = null;

		UIGrid gridObject = mGridPoint.GetComponentInChildren<UIGrid>();
		if (gridObject != null)
		{
			gridObject.rootOffsetX = 10.0f;
		}

		// CreateDeepCopy is called here, before any preview is attached. CreatePlayerFromTempData
		// is called elsewhere to rebuild the hero after previews change.
		mSelectedHeroData = Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu;
		mSelectedHeroData.CreateDeepCopy();
		// Example: TotalHp 120 and CurrentHp 90 store a difference of 30 and a current health of
		// 90.
		mBaseHealthDifference = mSelectedHeroData.Config.Stats.TotalHp - mSelectedHeroData.Config.Stats.CurrentHp;
		mCurrentHealth = mSelectedHeroData.Config.Stats.CurrentHp;

		// Heroes without the shield style have no Shield page, so a Shield request, such as
		// GotoScreenByProperty with Stamina, becomes Defender.
		if (mSelectedHeroData.HeroData.FightStyle != CombatEnums.FightStyles.WeaponAndShield)
		{
			if (mRequiredPageId == PageID.Shield)
			{
				mRequiredPageId = PageID.Defender;
			}
		}

		mPageID = mRequiredPageId;

		// The model, camera and loading popup come first, so the event handlers exist before
		// OnPageChange attaches a default item. mIsLoading is still true, so no camera transition
		// plays yet.
		InitializeModelBeforeCamera();
		OnPageChange(true);

		// Root button labels; the Block button reads shield or block depending on the fight style.
		SetRootButtonName("Armor", "characterarmor");
		SetRootButtonName("Weapon", "characterweapon");
		if (mSelectedHeroData.HeroData.FightStyle == CombatEnums.FightStyles.WeaponAndShield)
		{
			SetRootButtonName("Block", "charactershield");
		}
		else
		{
			SetRootButtonName("Block", "characterblock");
		}
	}

	/// <summary>
	/// Unity calls this before Start on the first activation, while mSelectedHeroData is still
	/// null, so only the environment, music and placement parts run then. The guarded block handles
	/// later re-activations.
	/// </summary>
	private void OnEnable()
	{
		mIsLoading = true;
		// Makes SetToDefaultSelectedItem scroll through the delayed coroutine on the next page
		// setup.
		mPageSetFromoutside = true;
		// Hides the loaded scene environment; Destroy turns it back on.
		Main.Instance.LoadedSceneData.SetStateOfEnvironment(false);
		FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		if (worldMap != null)
		{
			worldMap.CurrentScreen = FrontEndWorldMap.eScreen.PlayerStore;
		}

		if (mSelectedHeroData != null)
		{
			Main.Instance.UITopBar.SetBackButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessBackButton));
			Main.Instance.UITopBar.SetBankButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessBankButton));
			
			Main.Instance.UITopBar.SetMapButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessMapButton));

			// Detaches item previews from all four slots and rebuilds the hero from its copied
			// data. It then resets the selection state and reopens on the Armour page.
			mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Armor, false);
			mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Shield, true);
			mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Weapon, true);
			mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Defender, true);
			mSelectedHeroData.CreatePlayerFromTempData();
			mItemState = ItemState.Count;
			mPreviousSelectedItem = null;
			mGridRootPoint.SetActive(true);
			InitializeModelBeforeCamera();
			mPreviousPageID = PageID.None;
			mPageID = PlayerStoreUI.PageID.Armour;
			OnPageChange(true);
			Main.Instance.UITopBar.SetStatusForMapButton(true);
		}

		// start menu background music for Hero Store screen
		Singleton<SoundManager>.Instance.PlayStoreBGM(0.25f, true);

		// Placement names passed to PluginUtils when the screen opens and closes.
		PluginUtils.ShowPlacement("store_launch");
		// Re-enables the upgrade sound in SetModelBeforeCamera.
		mPlayerStoreNotVisible = false;
	}

	void OnDisable()
	{
		PluginUtils.ShowPlacement("store_close");
	}
	#endregion

	/// <summary>
	/// Localises a root button's label; a missing button or label is skipped.
	/// </summary>
	void SetRootButtonName(string buttonId, string text)
	{
		UIImageButton button = GetButton(buttonId);

		if (button != null)
		{ 
			UISysFontLabel label = button.GetComponentInChildren<UISysFontLabel>();

			if (label != null)
			{
				label.Text = LocaleManager.GetString(text);
				label.ForceUpdate = false;
			}
		}
	}

	#region statistics info

	/// <summary>
	/// Shows base values from the precalculated stats, with max and increment info hidden.
	/// SetDetailOfItem later replaces these with per-item values.
	/// </summary>
	void SetHeroStats()
	{
		PlayerStatsUI statsUI = mHealthStatsObject.GetComponent<PlayerStatsUI>();
		if (statsUI != null)
		{
			statsUI.SetBaseValue(mSelectedHeroData.GetPreCalculatedHealth());
			statsUI.SetStatusOfMaxInfo(false);
			statsUI.SetStatusOfIncreamentInfo(false);
		}

		statsUI = mAttackStatsObject.GetComponent<PlayerStatsUI>();
		if (statsUI != null)
		{
			statsUI.SetBaseValue(mSelectedHeroData.GetPreCalculatedAttack());
			statsUI.SetStatusOfMaxInfo(false);
			statsUI.SetStatusOfIncreamentInfo(false);
		}

		statsUI = mStaminaStatsObject.GetComponent<PlayerStatsUI>();
		if (statsUI != null)
		{
			statsUI.SetBaseValue(mSelectedHeroData.GetPreCalculatedStamina());
			statsUI.SetStatusOfMaxInfo(false);
			statsUI.SetStatusOfIncreamentInfo(false);
		}
	}
	#endregion
	#region grid callbacks
	/// <summary>
	/// Maps a rule property to the page Start opens: Attack to Weapons, Stamina to Shield (Start
	/// turns that into Defender for non-shield heroes), and Health or anything else to Armour.
	/// </summary>
	public void GotoScreenByProperty(RuleProperty property)
	{
		if (property == RuleProperty.Attack)
		{
			mRequiredPageId = PageID.Weapons;
		}
		else if (property == RuleProperty.Stamina)
		{
			mRequiredPageId = PageID.Shield;
		}
		else if (property == RuleProperty.Health)
		{
			mRequiredPageId = PageID.Armour;
		}
		else
		{ 
			mRequiredPageId = PageID.Armour;
		}

		mPageSetFromoutside = true;
	}
	/// <summary>
	/// Unparents before destroying because Unity's Destroy takes effect only at the end of the
	/// frame. Detached objects no longer count as grid children when InitializeItems repositions
	/// the grid in the same frame.
	/// </summary>
	void DestroyAllChildren()
	{
		List<GameObject> list = new List<GameObject>();

		// Gathers the children and grandchildren of the grid; deeper descendants go with their
		// parents.
		foreach (Transform child in mGridPoint.transform)
		{
			list.Add(child.gameObject);
			foreach (Transform childOfChild in child.gameObject.transform)
			{
				list.Add(childOfChild.gameObject);
			}
		}

		// Walks the list backwards, handling each grandchild before the child that holds it.
		for (int i = list.Count - 1; i >= 0; --i)
		{
			if (list[i] != null)
			{
				list[i].transform.parent = null;
				Destroy(list[i]);
				list[i] = null;
			}
		}

		list.Clear();

		// Empties the tracking list, destroying any item object still referenced by it.
		while (mAllItems.Count > 0)
		{
			if (mAllItems[0].ItemObject != null)
			{
				mAllItems[0].ItemObject.transform.parent = null;
				Destroy(mAllItems[0].ItemObject);
			}
			mAllItems.RemoveAt(0);
		}

		mAllItems.Clear();
	}
	#endregion
	#region page change
	
	/// <summary>
	/// Per frame: refresh the download bar, drive the animations and loading, then re-sync the
	/// highlights after touch input.
	/// </summary>
	void Update()
	{ 
		UpdateItemDownloadInfo();
		UpdateUIAnimation();

		if (Input.touchCount >= 1)
		{
			mIsTouched = true;
		}
		else if (mIsTouched)
		{
			SetProperSelectedItem();
		}
	}

	/// <summary>
	/// Re-applies the selection look from mSelectedItemData. Only the grid button whose ItemId
	/// matches stays selected, and the root button for the item's slot is selected, with Shield and
	/// Defender both mapping to Block. Does nothing when no item is selected.
	/// </summary>
	public void SetProperSelectedItem()
	{ 
		if (mSelectedItemData != null)
		{
			for (int i = 0; i < mAllItems.Count; i++)
			{
				if (mAllItems[i].ItemObject != null)
				{
					if (mAllItems[i].ItemId != mSelectedItemData.ObjectID)
					{
						UIImageButton button = mAllItems[i].ItemObject.GetComponent<UIImageButton>();
						if (button != null)
						{
							button.Selected = false;
						}
					}
					else
					{
						UIImageButton button = mAllItems[i].ItemObject.GetComponent<UIImageButton>();
						if (button != null)
						{
							button.Selected = true;
						}
					}
				}
			}

			ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);
			GetButton("Weapon").Selected = false;
			GetButton("Block").Selected = false;
			GetButton("Armor").Selected = false;

			if (type == ItemEquippable.EquipType.Armor)
			{
				GetButton("Armor").Selected = true;
			}
			else if (type == ItemEquippable.EquipType.Weapon)
			{
				GetButton("Weapon").Selected = true;
			}
			else if (type == ItemEquippable.EquipType.Shield || type == ItemEquippable.EquipType.Defender)
			{
				GetButton("Block").Selected = true;
			}
		}
	}

	/// <summary>
	/// Tears the screen down. It removes the download bar, detaches and hides the model, writes
	/// mCurrentHealth back to CurrentHp and unsubscribes the model events. It then destroys the
	/// background and camera, releases the bundle, resets the top bar, clears the hero and item
	/// references, shows the environment and clears unused cached assets. Callers revert previews
	/// before calling this because the revert needs mSelectedHeroData.
	/// </summary>
	public void Destroy()
	{ 
		DestroyDownloadUI();

	if (mSelectedHeroData != null)
		{ 
			ModelSpawner spawner = mSelectedHeroData.Model;
			if (spawner != null)
			{
				spawner.DestroySpawnEffects();
				spawner.SetParent(null);
				spawner.SetActive(false, true);
			}

			mSelectedHeroData.Config.Stats.CurrentHp = mCurrentHealth;

			// Matches the += in InitializeModelBeforeCamera, so the released model no longer calls
			// back into this screen.
			mSelectedHeroData.onModelInitialized -= SetModelBeforeCamera;
			mSelectedHeroData.Model.onUpgradeObjectLoaded -= OnUpgradeObjectLoaded;
		}

		if (mHeroBackground != null)
		{ 
			Destroy(mHeroBackground);
			mHeroBackground = null;
		}

		if (mPlayerCameraController != null)
		{ 
			mPlayerCameraController.Behaviour.Stop();
			Destroy(mPlayerCameraController.gameObject);
			mPlayerCameraController = null;
		}

		if (mBundleHandle != null)
		{
			mBundleHandle.Release();
		}

		Main.Instance.UITopBar.SetMapButtonDelegate(null);
		Main.Instance.UITopBar.SetStatusForMapButton(false);
		Main.Instance.UITopBar.SetStatusForBackButton(true);

		mSelectedHeroData = null;
		mSelectedItemData = null;

		Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);
		Singleton<AssetCacheManager>.Instance.ClearUnUsedAssets();
	}

	bool mIgnoreRecommendationSystem = false;
	/// <summary>
	/// When true, ShowRuleStatus hides the rule status on all three rows and ShowHints hides the
	/// hint box.
	/// </summary>
	public bool IgnoreRecommendationSystem
	{
		get
		{
			return mIgnoreRecommendationSystem;
		}
		set
		{
			mIgnoreRecommendationSystem = value;
		}
	}

	/// <summary>
	/// Shows the hero's localised display name.
	/// </summary>
	void SetHeroDetail()
	{
		mNameText.Text = string.Format("{0}", LocaleManager.GetString(mSelectedHeroData.DisplayName));
		mNameText.Text = mNameText.Text;
		mNameText.ForceUpdate = false;
	}

	/// <summary>
	/// For each page it runs the page setup, selects the page's root button and deselects the
	/// previous one, highlights the matching stat row, shows the rule hint and sets the glow. Hint
	/// ids are 0 attack, 1 health and 2 stamina. Shield and Defender share the Block button and the
	/// stamina row. The camera transition plays only after loading has ended.
	/// </summary>
	void OnPageChange(bool fromStart = false)
	{
		mHintsObject.SetActive(false);

		switch (mPageID)
		{ 
			case PageID.Weapons:
				{
					ChageToWeaponScreen();

					SetStatusOfBackButton(true);

					UIImageButton button = GetButton("Weapon");

					if (button != null)
					{
						button.MakePixelPerfect = true;
						button.Selected = true;

						// A different root button is deselected; coming back through the same
						// button keeps it selected.
						if (mPrevRootButton != null)
						{
							if (mPrevRootButton.gameObject.name != button.gameObject.name)
							{
								mPrevRootButton.makePixelPerfect = true;
								mPrevRootButton.Selected = false;
							}
						}

						mPrevRootButton = button;
					}

					SetHighlight(mAttackStatsObject.name);

					if (mSelectedHeroData != null)
					{
						ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Attack, mAttackRuleParent.transform, 0);
					}

					SetGlowStatusForRootButtonIcon("Weapon");
				}
				break;

			case PageID.Shield:
				{
					ChageToShieldScreen();

					SetStatusOfBackButton(true);

					UIImageButton button = GetButton("Block");
					if (button != null)
					{
						button.MakePixelPerfect = true;
						button.Selected = true;

						if (mPrevRootButton != null)
						{
							if (mPrevRootButton.gameObject.name != button.gameObject.name)
							{
								mPrevRootButton.makePixelPerfect = true;
								mPrevRootButton.Selected = false;
							}
						}

						mPrevRootButton = button;
					}

					SetHighlight(mStaminaStatsObject.name);

					if (mSelectedHeroData != null)
					{
						ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Stamina, mStaminaRuleParent.transform, 2);
					}

					SetGlowStatusForRootButtonIcon("Block");
				}
				break;

			case PageID.Armour:
				{
					ChageToArmourScreen();

					SetStatusOfBackButton(true);

					UIImageButton button = GetButton("Armor");
					if (button != null)
					{
						button.MakePixelPerfect = true;
						button.Selected = true;

						if (mPrevRootButton != null)
						{
							if (mPrevRootButton.gameObject.name != button.gameObject.name)
							{
								mPrevRootButton.makePixelPerfect = true;
								mPrevRootButton.Selected = false;
							}
						}
						mPrevRootButton = button;
					}

					SetHighlight(mHealthStatsObject.name);

					if (mSelectedHeroData != null)
					{
						ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Health, mHealthRuleParent.transform, 1);
					}

					SetGlowStatusForRootButtonIcon("Armor");
				}
				break;
			case PageID.Defender:
				{
					ChangeToDefender();

					SetStatusOfBackButton(true);

					UIImageButton button = GetButton("Block");
					if (button != null)
					{
						button.MakePixelPerfect = true;
						button.Selected = true;

						if (mPrevRootButton != null)
						{
							if (mPrevRootButton.gameObject.name != button.gameObject.name)
							{
								mPrevRootButton.makePixelPerfect = true;
								mPrevRootButton.Selected = false;
							}
						}

						mPrevRootButton = button;
					}

					SetHighlight(mStaminaStatsObject.name);

					if (mSelectedHeroData != null)
					{
						ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Stamina, mStaminaRuleParent.transform, 2);
					}

					SetGlowStatusForRootButtonIcon("Block");
				}
				break;
		}

		// During the initial load, UpdateUIAnimation starts the idle camera once the model is
		// ready.
		if (!mIsLoading)
		{
			PlayHeroCameraAnimation(true);
		}
	}

	/// <summary>
	/// Resets shared state and labels before a page is filled. Clearing mSelectedItemData lets
	/// SetToDefaultSelectedItem choose afresh. Hiding the top panel and bottom background leaves it
	/// to SetTextForItemButton to show them again.
	/// </summary>
	private void InitializeCommonParams()
	{ 
		mUpgardePageVisited = false;

		mEquippedItemInArmorPage = null;
		mSelectedItemData = null;

		mHeroStatsPanel.SetActive(true);

		mStatusTextOnBanner.Text = string.Empty;
		mStatusTextOnBanner.ForceUpdate = false;

		mItemTitle.Text = string.Empty;
		mItemTitle.ForceUpdate = false;

		mItemStatusDesc.Text = string.Empty;
		mItemStatusDesc.ForceUpdate = false;

		mEquipIcon.SetActive(false);
		mOwnedIcon.SetActive(false);
		mUpgradeIcon.SetActive(false);
		mEquipAndOwnBG.SetActive(false);

		mItemStatusBG.SetActive(false);
		SetStatusOfMaxInfo(false);

		mGridRootPoint.SetActive(true);

		SetStatusForBuyItem(false);
		SetStatusOfItemButton(false);

		SetHeroStats();
		SetHeroDetail();

		mHintsObject.SetActive(false);

		Main.Instance.UITopBar.Title = LocaleManager.GetString("hero");

		Main.Instance.UITopBar.SubTitle = string.Empty;
		mItemStatusButtonText.Text =  string.Empty;
		mStatusTextOnBanner.Text = string.Empty;

		mTopPanel.SetActive(false);

		mBottomPanelBackground.SetActive(false);
	}

	/// <summary>
	/// Each page setup uses the same order: common reset, grid rebuild, then default selection.
	/// InitializeItems must run before SetToDefaultSelectedItem, which searches mAllItems.
	/// </summary>
	void ChageToWeaponScreen()
	{
		InitializeCommonParams();

		mItemStatusBG.SetActive(true);
		SetStatusOfMaxInfo(true);

		InitializeItems(ItemEquippable.EquipType.Weapon);
		SetToDefaultSelectedItem(ItemEquippable.EquipType.Weapon);

		Main.Instance.UITopBar.Title = LocaleManager.GetString("characterweapon");

		ShowRuleStatus(true);
	}

	void ChageToShieldScreen()
	{
		InitializeCommonParams();

		mItemStatusBG.SetActive(true);
		SetStatusOfMaxInfo(true);

		InitializeItems(ItemEquippable.EquipType.Shield);
		SetToDefaultSelectedItem(ItemEquippable.EquipType.Shield);

		Main.Instance.UITopBar.Title = LocaleManager.GetString("charactershield");

		ShowRuleStatus(true);
	}

	void ChangeToDefender()
	{
		InitializeCommonParams();

		mItemStatusBG.SetActive(true);
		SetStatusOfMaxInfo(true);

		InitializeItems(ItemEquippable.EquipType.Defender);
		SetToDefaultSelectedItem(ItemEquippable.EquipType.Defender);

		Main.Instance.UITopBar.Title = LocaleManager.GetString("categorydefender");

		ShowRuleStatus(true);
	}

	/// <summary>
	/// Records the currently equipped armour before the default selection, so ResetCharacter can
	/// tell whether a different armour was previewed.
	/// </summary>
	void ChageToArmourScreen()
	{
		InitializeCommonParams();

		mItemStatusBG.SetActive(true);
		SetStatusOfMaxInfo(true);

		mEquippedItemInArmorPage = mSelectedHeroData.GetItemEquipped(ItemEquippable.EquipType.Armor).Data;

		InitializeItems(ItemEquippable.EquipType.Armor);
		SetToDefaultSelectedItem(ItemEquippable.EquipType.Armor);

		Main.Instance.UITopBar.Title = LocaleManager.GetString("characterarmor");

		ShowRuleStatus(true);
	}
	/// <summary>
	/// True when the page was requested from outside or the screen has just become active. It makes
	/// the next default selection scroll after a delay, and the coroutine then clears it.
	/// </summary>
	bool mPageSetFromoutside = false;
	#endregion

	#region Drag Methods

	/// <summary>
	/// Picks the default item for a slot: the item equipped there, or the first grid entry when
	/// nothing is equipped. It then finds that item's grid index, highlights it, fills the details
	/// and scrolls to it. An equipped item missing from the grid leaves id at -1, so nothing is
	/// highlighted or scrolled. The return value is true in every case.
	/// </summary>
	bool SetToDefaultSelectedItem(ItemEquippable.EquipType type)
	{
		int id = -1;
		mSelectedItemData = mSelectedHeroData.GetItemEquipped(type).Data;
		mSelectedItemUpgradeLevel = 0;

		// mPreviousSelectedItem is filled only when empty, so a selection recorded earlier
		// survives.
		if (mPreviousSelectedItem == null)
		{
			if (mSelectedItemData != null)
			{
				mPreviousSelectedItem = mSelectedItemData;
			}
		}

		if (mSelectedItemData == null)
		{
			if (mAllItems.Count > 0)
			{
				mSelectedItemData = Singleton<HdItemDataManager>.Instance.GetDataById(mAllItems[0].ItemId);

				if (mPreviousSelectedItem == null)
				{
					mPreviousSelectedItem = mSelectedItemData;
				}

				id = 0;
			}
		}
		else
		{
			for (int i = 0; i < mAllItems.Count; i++)
			{
				if (mAllItems[i].ItemId == mSelectedItemData.ObjectID)
				{
					id = i;
					break;
				}
			}
		}

		if (id != -1)
		{
			if (mPreviousClickedItemButton != null)
			{
				mPreviousClickedItemButton.Selected = false;
			}
			// Links this selection to later taps, so ProcessItemButtonReleased ignores a tap on
			// the same item.
			mPrevUserData = mSelectedItemData.ObjectID;
			UIImageButton button = mAllItems[id].ItemObject.GetComponentInChildren<UIImageButton>();
			if (button != null)
			{
				mPreviousClickedItemButton = button;
				button.Selected = true;
			}

			mPreviousSelectedItem = mSelectedItemData;
			SetDetailOfItem();

			if (mPageSetFromoutside)
			{
				StartCoroutine(DragToSelectedItemCoroutine(id));
			}
			else
			{
				DragToSelectedItem(id);
			}
		}

		return true;
	}

	/// <summary>
	/// Scrolls the grid to item id, except during the tutorial. Ids 0 to 2 do not scroll. For the
	/// last two entries (id &gt;= Count - 2), it drags to the child two places earlier, nudged 0.3
	/// to the right, when that child has a FakeBG object, and otherwise to item id - 1. Example:
	/// with 8 items, id 6 uses child 4.
	/// </summary>
	void DragToSelectedItem(int id)
	{
		if (!Singleton<TutorialManager>.Instance.IsEnabled)
		{
			UIGrid gridObject = mGridPoint.GetComponent<UIGrid>();
			if (gridObject != null)
			{
				if (id > 2)
				{
					if (id >= mAllItems.Count - 2)
					{
						Transform parentBg = mGridPoint.transform.GetChild(id - 2);
						Vector3 position = parentBg.gameObject.transform.position;
						GameObject g = HdGameObjectUtils.FindChildRecursively(parentBg.gameObject, "FakeBG");
						if (g != null)
						{
							position.x += 0.3f;
							gridObject.DragToPosition(position, 4.0f);
						}
						else
						{
							id = id - 1;
							gridObject.DragToItem(id, 4.0f);
						}
					}
					else
					{
						gridObject.DragToItem(id, 4.0f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits half a second before scrolling. The flag stays set until then, so page setups within
	/// that window also take the delayed path.
	/// </summary>
	public IEnumerator DragToSelectedItemCoroutine(int id)
	{
		yield return new WaitForSeconds(0.5f);
		{
			DragToSelectedItem(id);
			mPageSetFromoutside = false;
		}
	}

	/// <summary>
	/// True when any item for this hero in the given slot is visible at the current labour, not
	/// owned and on sale. labourIndex is the last unlocked index plus one: with index 2 unlocked,
	/// items visible from labour 3 or lower qualify.
	/// </summary>
	bool IsSaleIsAvailable(ItemEquippable.EquipType type)
	{
		bool returnBool = false;
		int labourIndex = Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex + 1;
		
		for (int i = 0; i < Singleton<HdItemDataManager>.Instance.DataList.Count; i++)
		{ 
			if (Singleton<HdItemDataManager>.Instance.DataList[i].IsValidHero(mSelectedHeroData.ObjectId))
			{ 
				ItemEquippable.EquipType itemType =(ItemEquippable.EquipType)ItemData.GetEquipType(Singleton<HdItemDataManager>.Instance.DataList[i]);
				if(itemType == type && labourIndex >= Singleton<HdItemDataManager>.Instance.DataList[i].VisibileFromLabour && Main.Instance.playerProfile.PlayerInventory.IsItemOwned(Singleton<HdItemDataManager>.Instance.DataList[i].ObjectID) == false 
						&& Singleton<HdItemDataManager>.Instance.DataList[i].IsSaleAvailable)
				{
					returnBool = true;
					break;
				}
			}
		}

		return returnBool;
	}

	/// <summary>
	/// Rebuilds the grid for one slot. An item is listed when it is valid for the hero, belongs to
	/// the slot, and is either visible from the current labour or already owned. More than three
	/// items narrow the cells from 325 to 245. The drag panel collider is off during the tutorial.
	/// </summary>
	void InitializeItems(ItemEquippable.EquipType type)
	{ 
		mGridRootPoint.SetActive(true);

		DestroyAllChildren();

		UIGrid gridObject = mGridPoint.GetComponentInChildren<UIGrid>();

		UIDragPanelContents panel = mGridRootPoint.GetComponentInChildren<UIDragPanelContents>();
		panel.collider.enabled = !Singleton<TutorialManager>.Instance.IsEnabled;


		// Last unlocked labour index plus one, the same count SetDetailOfItem uses.
		int labourIndex = Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex + 1;
		int itemCounter = 0;

		List<ItemData> allItems = Singleton<HdItemDataManager>.Instance.DataList;
		{

			for (int i = 0; i < allItems.Count; i++)
			{
				if (allItems[i].IsValidHero(mSelectedHeroData.ObjectId) == false)
				{ 
					continue;
				}

				ItemEquippable.EquipType itemType = (ItemEquippable.EquipType)ItemData.GetEquipType(allItems[i]);
				if (itemType == type)
				{
					if (labourIndex >= allItems[i].VisibileFromLabour || Main.Instance.playerProfile.PlayerInventory.IsItemOwned(allItems[i].ObjectID))
					{
						AddToGrid(allItems[i]);
						itemCounter++;
					}
				}
			}
		}
		
		if (itemCounter > 3)
		{
			gridObject.cellWidth = 245;
		}
		else
		{
			gridObject.cellWidth = 325;
		}

		gridObject.Reposition();
		gridObject.ResetGrid();
	}

	/// <summary>
	/// Clones the template and hands it the ItemData. It registers press and release handlers with
	/// the item ObjectID as userData, records the clone in mAllItems and parents it under the grid.
	/// </summary>
	void AddToGrid(ItemData itemData)
	{
		GameObject itemButton = Instantiate(mItemButton) as GameObject;
		itemButton.SetActive(true);

		PlayerStoreItemButtonUI playerStoreItemButton = itemButton.GetComponent<PlayerStoreItemButtonUI>();
		if (playerStoreItemButton != null)
		{
			playerStoreItemButton.ItemData = itemData;
		}

		UIImageButton button = itemButton.GetComponentInChildren<UIImageButton>();
		if (button != null)
		{
			button.SetOnReleased(ProcessItemButtonReleased, itemData.ObjectID);
			button.SetOnPressed(ProcessItemButtonPressed, itemData.ObjectID);
			// Dragging the grid through an item button is disabled while the tutorial runs.
			button.isDragable = !Singleton<TutorialManager>.Instance.IsEnabled;

			UIDragPanelContents panel = button.GetComponent<UIDragPanelContents>();
			if (panel != null)
			{
				panel.enabled = (!Singleton<TutorialManager>.Instance.IsEnabled);
			}
		}

		ScrollItemData scrollItemData = new ScrollItemData();
		scrollItemData.ItemId = itemData.ObjectID;
		scrollItemData.ItemObject = itemButton;

		mAllItems.Add(scrollItemData);

		itemButton.transform.parent = mGridPoint.transform;
		// Restores the template's scale after reparenting and places the item at local depth -1.
		// InitializeItems then calls Reposition on the grid.
		itemButton.transform.localScale = mItemButton.transform.localScale;
		itemButton.transform.localPosition = new Vector3(0, 0, -1);
	}

	void HideHeroDetails()
	{
		DestroyAllChildren();
	}
	#endregion

	#region Model methods

	GameObject mHeroBackground=null;

	/// <summary>
	/// Creates the background and the store camera once; the camera stays disabled until
	/// SetModelBeforeCamera. It opens a loading popup that UpdateUIAnimation dismisses through
	/// DestroyTOS. It starts loading the hero's UI animation bundle when assets come from bundles,
	/// subscribes to the model events, and creates the model if it is not loaded.
	/// </summary>
	private void InitializeModelBeforeCamera()
	{
		if (mHeroBackground == null)
		{
			mHeroBackground = Instantiate(Resources.Load("Core/Prefabs/Store/HeroScreenBackground")) as GameObject;
			mHeroBackground.transform.position = Vector3.zero;
		}

		if (mPlayerCameraController == null)
		{
			GameObject cameraObj = Instantiate(Resources.Load("Core/Prefabs/Store/PlayerStoreCamera")) as GameObject;
			cameraObj.transform.position = Vector3.zero;
			mPlayerCameraController = cameraObj.GetComponent<CameraController>();
			mPlayerCameraController.enabled = false;
		}


		PopUpBase popUp = Main.Instance.PopUpUIManager.InitializePopUpZeroButton();
		popUp.SetTitle("");
		popUp.SetUserText(LocaleManager.GetString("loading_text"));


		if (BundleManager.Instance.LoadAssetsFromBundles == true)
		{
			// With bundles, loading waits for OnBundleLoaded, and any previous handle is released
			// before a new one is made. Without bundles the flag is set at once.
			mIsBundleLoaded = false;

			if (mBundleHandle != null)
			{
				mBundleHandle.Release();
			}


			mBundleHandle = new BundleHandle(mSelectedHeroData.HeroData.UIAnimationData.BundleName); 
			BundleManager.Instance.LoadBundleAsync(mSelectedHeroData.HeroData.UIAnimationData.BundleName, OnBundleLoaded, mBundleHandle, BundleJob.AssetType.Anim);

			PlayerInfoData[] playerInfoDataList = new PlayerInfoData[1] { mSelectedHeroData };
			Singleton<SoundManager>.Instance.LoadPlayerSpecificSounds(playerInfoDataList);
		}
		else
		{
			mIsBundleLoaded = true;
		}


		// Removing before adding keeps a single subscription per handler across repeated calls
		// from Start and OnEnable.
		mSelectedHeroData.Model.onUpgradeObjectLoaded -= OnUpgradeObjectLoaded;
		mSelectedHeroData.onModelInitialized -= SetModelBeforeCamera;
		mSelectedHeroData.Model.onUpgradeObjectLoaded += new ModelSpawner.OnUpgradeObjectLoaded(OnUpgradeObjectLoaded);
		mSelectedHeroData.onModelInitialized += new PlayerInfoData.OnModelInitialized(SetModelBeforeCamera);


		// An unloaded model is created after the current player is destroyed. A loaded one only
		// has its damage textures cleared, using the attack data for its fight style.
		if (mSelectedHeroData.Model.IsLoaded == false)
		{
			Main.Instance.playerProfile.PlayerManager.DestroyCurrentPlayer();
			mSelectedHeroData.CreateModel();
		}
		else
		{
			PlayerCombatData data = Main.Instance.playerProfile.PlayerManager.GetPlayerCombatDataById(mSelectedHeroData.HeroData.FightStyle);
			mSelectedHeroData.Model.ClearAllDamageTexture(data.Attack);
		}
			
		SetHeroDetail();
	}

	BundleHandle mBundleHandle = null;
	/// <summary>
	/// mIsLoading and mIsBundleLoaded gate UpdateUIAnimation; OnBundleLoaded sets the latter.
	/// </summary>
	bool mIsLoading = false;
	bool mIsBundleLoaded;

	private void OnBundleLoaded(string bundleName)
	{
		mIsBundleLoaded = true;
	}

	/// <summary>
	/// Chooses the camera clip. For a transition, Armour uses the attack-back clip when coming from
	/// Weapons, the block-back clip when coming from Shield or Defender, and the looping idle
	/// otherwise. Weapons uses the weapon data's block blend when coming from a block page and its
	/// armour blend otherwise. A block page uses the shield data's weapon blend when coming from
	/// Weapons and its armour blend otherwise. Transition clips use WrapMode.Default, so when they
	/// end UpdateUIAnimation calls this with false and the page's looping idle clip follows.
	/// </summary>
	private void PlayHeroCameraAnimation(bool isTransition)
	{
		if (isTransition)
		{
			if (mPageID == PageID.Armour)
			{
				if (mPreviousPageID == PageID.Weapons)
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.StoreAttackBackCameraAnim, WrapMode.Default);
				}
				else if (mPreviousPageID == PageID.Shield || mPreviousPageID == PageID.Defender)
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.StoreBlockBackCameraAnim, WrapMode.Default);
				}
				else
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.StoreIdleCameraAnim, WrapMode.Loop);
				}
			}
			else if (mPageID == PageID.Weapons)
			{
				if (mPreviousPageID == PageID.Defender || mPreviousPageID == PageID.Shield)
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Weapon).BlendCameraAnimBlocK, WrapMode.Default);
				}
				else
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Weapon).BlendCameraAnimArmour, WrapMode.Default);
				}
			}
			else if (mPageID == PageID.Shield || mPageID == PageID.Defender)
			{
				if (mPreviousPageID == PageID.Weapons)
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Shield).BlendCameraAnimWeapon, WrapMode.Default);
				}
				else
				{
					mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Shield).BlendCameraAnimArmour, WrapMode.Default);
				}
			}
			else
			{
				mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.StoreIdleCameraAnim, WrapMode.Loop);
			}
		}
		else if (mPageID == PageID.Weapons)
		{
			mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Weapon).IdleCameraAnim, WrapMode.Loop);
		}
		else if (mPageID == PageID.Shield || mPageID == PageID.Defender)
		{
			mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(ItemEquippable.EquipType.Shield).IdleCameraAnim, WrapMode.Loop);
		}
		else
		{
			mPlayerCameraController.StartAnimation(mSelectedHeroData.HeroData.UIAnimationData.StoreIdleCameraAnim, WrapMode.Loop);
		}
	}

	/// <summary>
	/// Loops the store idle animation; UpdateUIAnimation calls this whenever nothing is playing.
	/// </summary>
	private void PlayHeroAnimation()
	{
		AnimationUtil animUtil = mSelectedHeroData.Model.AnimationUtil;
		animUtil.Play(mSelectedHeroData.HeroData.UIAnimationData.StoreIdleAnim, WrapMode.Loop);
	}

	/// <summary>
	/// Plays the purchase animation, using the Shield animation data for Defender. Upgrade-specific
	/// animation and camera clips win when present. Otherwise the generic buy clips play, with a
	/// sound that depends on the slot.
	/// </summary>
	void PlayHeroBuyAnimation(ItemEquippable.EquipType equipType, ModelUpgradeType upgrade)
	{
		if (equipType == ItemEquippable.EquipType.Defender)
		{
			equipType = ItemEquippable.EquipType.Shield;
		}
		AnimationUtil animUtil = mSelectedHeroData.Model.AnimationUtil;

		HeroUIAnimationData.EquipmentUIAnimData equipData = mSelectedHeroData.HeroData.UIAnimationData.GetEquipMentAnimData(equipType);
		HeroUIAnimationData.UpgradeUIAnimData data = equipData.GetUpgradeUIAnimData(upgrade);

		if (data != null)
		{
			animUtil.Play(data.anim);
			mPlayerCameraController.StartAnimation(data.cameraAnim, WrapMode.Default);
			Main.Instance.PreLoadedSounds.GameplaySounds.OnItemUpgrade();
		}
		else
		{ 
			animUtil.Play(equipData.BuyAnim);
			mPlayerCameraController.StartAnimation(equipData.BuyCameraAnim, WrapMode.Default);

			if (equipType == ItemEquippable.EquipType.Weapon)
			{
				Singleton<SoundManager>.Instance.PlaySoundEffect(mSelectedHeroData.HeroData.AttackBuySFX);
			}
			else if (equipType == ItemEquippable.EquipType.Shield)
			{
				Singleton<SoundManager>.Instance.PlaySoundEffect(mSelectedHeroData.HeroData.BlockBuySFX);
			}
			else if (equipType == ItemEquippable.EquipType.Armor)
			{
				Main.Instance.PreLoadedSounds.GameplaySounds.OnItemUpgrade();
			}
		}
	}

	/// <summary>
	/// Linear search by GameObject name; returns null when no button matches.
	/// </summary>
	private UIImageButton GetButton(string name)
	{
		for (int i = 0; i < mAllButtons.Count; i++)
		{
			if (name == mAllButtons[i].gameObject.name)
			{
				return mAllButtons[i];
			}
		}

		return null;
	}
	#endregion
	#region update

	/// <summary>
	/// Per-frame driver. While loading, it returns until the bundle and the model are loaded and
	/// the bundle manager is not busy, then closes the popup and sets up the model once. After that
	/// it restarts the idle model and camera animations when they stop. During an armour upgrade
	/// preview it also repositions the upgrade pieces every frame for the previewed level.
	/// </summary>
	private void UpdateUIAnimation()
	{
		if (mSelectedHeroData == null)
			return;

		if (mIsLoading == true)
		{
			if (mIsBundleLoaded == true && mSelectedHeroData.Model.IsLoaded == true && !BundleManager.Instance.IsBusy())
			{
				mIsLoading = false;
				Main.Instance.PopUpUIManager.DestroyTOS();

				SetModelBeforeCamera();
			}
			else
			{
				return;
			}
		}


		AnimationUtil animUtil = mSelectedHeroData.Model.AnimationUtil;
		if (animUtil != null)
		{
			bool isPlaying = animUtil.IsPlaying();
			if (isPlaying == false)
			{
				PlayHeroAnimation();
			}
		}

		if (mPlayerCameraController != null && mPlayerCameraController.CameraAnimationBehaviour != null)
		{
			bool isCameraPlaying = mPlayerCameraController.CameraAnimationBehaviour.IsPlaying();
			if (isCameraPlaying == false)
			{
				PlayHeroCameraAnimation(false);
			}
		}

		if (mSelectedItemData != null)
		{
			if (mItemState == ItemState.Upgrade && ItemData.GetEquipType((mSelectedItemData as ItemData)) == ItemEquippable.EquipType.Armor)
			{
				ItemVisual visualUpgrade = Singleton<HdItemDataManager>.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Armor);
				ItemVisualUpgrade upgradeData = visualUpgrade.GetUpgrade(mSelectedItemUpgradeLevel);
				if (upgradeData != null)
				{
					mSelectedHeroData.Model.UpdateItemPositionsInStore(ItemData.GetEquipType((mSelectedItemData as ItemData)), upgradeData.ModelType);
				}
			}
		}
	}

	/// <summary>
	/// The model's onModelInitialized event also calls this. It enables the camera, shows the model
	/// under the background's ShadowCaster and initialises its event listener. In Upgrade state it
	/// spawns the upgrade piece: for armour the model type comes from the armour visual upgrade at
	/// the previewed level, and for other slots it is ModelUpgradeType.None.
	/// </summary>
	private void SetModelBeforeCamera()
	{
		if (mSelectedHeroData == null || mSelectedHeroData.Model == null)
		{
			return;
		}

		if (mPlayerCameraController != null && mPlayerCameraController.enabled == false)
		{
			mPlayerCameraController.enabled = true;
		}

		ModelSpawner spawner = mSelectedHeroData.Model;
		spawner.SetActive(true,true);


		if (mHeroBackground != null)
		{
			spawner.SetParent(UnityUtils.findChild(mHeroBackground, "ShadowCaster").transform);
		}

		spawner.EventListener.Init(true, Main.Instance.PreLoadedSounds.GetPlayerSoundController());

		if (mSelectedItemData != null)
		{
			if (mItemState == ItemState.Upgrade)
			{
				if (ItemData.GetEquipType(mSelectedItemData) == ItemEquippable.EquipType.Armor)
				{
					ItemVisual visualUpgrade = Singleton<HdItemDataManager>.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Armor);
					ItemVisualUpgrade upgradeData = visualUpgrade.GetUpgrade(mSelectedItemUpgradeLevel);
					if (upgradeData != null)
					{
						spawner.SpawnUpgrade(ItemData.GetEquipType(mSelectedItemData), upgradeData.ModelType);

						// The upgrade sound is skipped once the store has been left for another
						// screen.
						if (!mPlayerStoreNotVisible)
						{
							Main.Instance.PreLoadedSounds.GameplaySounds.OnItemUpgrade();
						}
					}
				}
				else
				{
					spawner.SpawnUpgrade(ItemData.GetEquipType(mSelectedItemData), ModelUpgradeType.None);
				}
			}
		}
	}

	#endregion

	#region ui buy

	/// <summary>
	/// Shows or hides the buy panels. When showing, the price is for the next level: an owned item
	/// at upgrade level 2 is priced with GetCost(3), and an unowned item with GetCost(0). A price
	/// in hard currency only hides the soft-currency panel and the "or" panel. Hiding also hides
	/// the upgrade root.
	/// </summary>
	void SetStatusForBuyItem(bool status)
	{
		mHCBuyPanel.SetActive(status);
		mSCBuyPanel.SetActive(status);
		mOrOptionPanel.SetActive(status);

		if (status == true)
		{
			Cost cost = null;

			if (mSelectedItemData != null)
			{
				int itemLevel = 0;

				PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
				InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);

				if (itemInInventory != null)
				{
					itemLevel = itemInInventory.UpgradeLevel + 1;
				}

				cost = (mSelectedItemData as ItemData).GetCost(itemLevel);
			}

			if (cost.SoftCurrency == 0 && cost.HardCurrency > 0)
			{
				mSCBuyPanel.SetActive(false);
				mOrOptionPanel.SetActive(false);
			}
		}
		else
		{
			mUpgradeRoot.SetActive(false);
		}
	}

	private void ProcessItemButtonPressed(UIImageButton button, string userData)
	{
	}

	/// <summary>
	/// Handles an item tap. It ignores repeats, records the previous selection and loads the item.
	/// It takes the upgrade level from the inventory (0 when not owned), clears the state so
	/// SetDetailOfItem re-derives it, and highlights only this button. Non-Defender items whose
	/// bundle is not cached go to StartDownload; all others are previewed with AttachItem.
	/// </summary>
	private void ProcessItemButtonReleased(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

		if (mPrevUserData == userData)
		{
			return;
		}

		mPrevUserData = userData;

		// A bar left over from another item's download is removed first.
		DestroyDownloadUI();

		mPreviousSelectedItem = mSelectedItemData;
		mSelectedItemData = Singleton<HdItemDataManager>.Instance.GetDataById(userData);

		PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
		InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);

		if (itemInInventory != null)
		{
			mSelectedItemUpgradeLevel = itemInInventory.UpgradeLevel;
		}
		else
		{			
			mSelectedItemUpgradeLevel = 0;
		}

		mItemState = ItemState.Count;

		ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData);
		for (int i = 0; i < mAllItems.Count; i++)
		{
			if (mAllItems[i].ItemId != userData)
			{
				UIImageButton bt = mAllItems[i].ItemObject.GetComponent<UIImageButton>();
				if (bt != null)
				{
					bt.Selected = false;
				}
			}
			else
			{
				UIImageButton bt = mAllItems[i].ItemObject.GetComponent<UIImageButton>();
				if (bt != null)
				{
					bt.Selected = true;
				}
			}
		}

		mPreviousClickedItemButton = button;
		button.Selected = true;

		if (ItemData.GetEquipType(mSelectedItemData) != ItemEquippable.EquipType.Defender)
		{
			if (IsBundlePresentForAsset(mSelectedItemData as ItemEquippable) == false)
			{
				StartDownload();
				return;
			}
		}

		AttachItem(false);

		
		// Armour may still be loading into the model; a popup waits for onItemLoaded, which
		// OnLoadingCompleted handles.
		if (type == ItemEquippable.EquipType.Armor)
		{
			if (mSelectedHeroData.Model.IsWaitingForLoad)
			{
				mSelectedHeroData.Model.onItemLoaded += OnLoadingCompleted;
				ShowDownloadingPopUp(LocaleManager.GetString("loading"), LocaleManager.GetString("loading_item"));
			}
		}
	}

	/// <summary>
	/// Takes the first non-empty path of the selected item's first AssetInfo entry and finds the
	/// bundle that owns that path plus ".fbx". It then checks the cache's local manifest for
	/// "&lt;server folder&gt;/&lt;bundle path&gt;&lt;extension&gt;", the same form
	/// GetBundleKeyForItem builds.
	/// </summary>
	bool IsBundlePresentForAsset(ItemEquippable item)
	{
		string bundleKey = ((ItemEquippable)mSelectedItemData).AssetInfo[0].Paths[0];

		if (string.IsNullOrEmpty(bundleKey))
		{
			for (int i = 1; i < ((ItemEquippable)mSelectedItemData).AssetInfo[0].Paths.Count; i++)
			{
				bundleKey = ((ItemEquippable)mSelectedItemData).AssetInfo[0].Paths[i];
				if (string.IsNullOrEmpty(bundleKey) == false)
					break;
			}
		}

		string owingBundle = BundleManager.Instance.GetOwningBundle(bundleKey + ".fbx");
		string bundleFile = string.Format("{0}{1}", BundleManager.Instance.GetBundlePath(owingBundle), HdBundleConfigData.BundleFileExtension);
		string bundleName = string.Format("{0}/{1}", HdBundleConfigData.ServerBundleFolder, bundleFile);


		return Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest(bundleName);
	}

	void SetDefaultInfoForNullItem()
	{
		SetStatusOfItemButton(false);
	}

	/// <summary>
	/// Fills the item panel. With no item, it only resets the buy panel and the name, and only on
	/// the Armour page. Outside Upgrade it derives the state. Owned equippables become Equipped or
	/// Equip depending on whether the hero wears them. Unowned ones become Buy when
	/// UnlockedFromLabour is at most the labour count, and BeyondLevel otherwise. Other item types
	/// become Buy. Example: with a labour count of 3, an unowned item unlocked from labour 5 gives
	/// BeyondLevel.
	/// </summary>
	void SetDetailOfItem()
	{
		if (mSelectedItemData == null)
		{
			if (mPageID == PageID.Armour)
			{
				SetStatusForBuyItem(false);
				SetHeroDetail();
			}
			return;
		}

		ItemEquippable.EquipType type = ItemEquippable.GetEquipType(mSelectedItemData as ItemEquippable);
		int labourIndex = Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex + 1;

		if (mItemState != ItemState.Upgrade)
		{
			if (ItemData.GetItemType(mSelectedItemData as ItemData) == ItemData.ItemType.Equippable)
			{
				if (Main.Instance.playerProfile.PlayerInventory.GetItemAmount(mSelectedItemData as ItemData) >= 1)
				{
					if (mSelectedHeroData.IsEquipped(mSelectedItemData as ItemData))
					{
						mItemState = ItemState.Equipped;
					}
					else
					{
						mItemState = ItemState.Equip;
					}
				}
				else if (Main.Instance.playerProfile.PlayerInventory.GetItemAmount(mSelectedItemData as ItemData) == 0 && (mSelectedItemData as ItemData).UnlockedFromLabour <= labourIndex)
				{
					mItemState = ItemState.Buy;
				}
				else if ((mSelectedItemData as ItemData).UnlockedFromLabour > labourIndex)
				{
					mItemState = ItemState.BeyondLevel;
				}
			}
			else
			{
				mItemState = ItemState.Buy;
			}
		}

		SetTextForItemButton(type);

		mStatusTextOnBanner.ForceUpdate = false;
		mHCText.ForceUpdate = false;
		mSCText.ForceUpdate = false;

		// statList and statsObjectList are parallel arrays and must stay in the same order.
		ItemStatUpgrade.eStat[] statList = new ItemStatUpgrade.eStat[]
		{
			ItemStatUpgrade.eStat.Attack,
			ItemStatUpgrade.eStat.Health,
			ItemStatUpgrade.eStat.Stamina,
		};

		GameObject[] statsObjectList = new GameObject[]
		{
			mAttackStatsObject,
			mHealthStatsObject,
			mStaminaStatsObject,
		};

		for (int i = 0; i < statsObjectList.Length; i++)
		{
			ItemStatUpgrade.eStat stat = statList[i];
			GameObject statsObject = statsObjectList[i];

			// Each row gets three values: the stat with both GetStat flags off, the difference
			// made by turning the first flag on, and the stat with both flags on.
			float total = mSelectedHeroData.GetStat(stat, false, false);
			float currentValue = mSelectedHeroData.GetStat(stat, true, false);
			float nextValue = mSelectedHeroData.GetStat(stat, true, true);
			
			float currentIncrease = currentValue - total;

			PlayerStatsUI statUI = statsObject.GetComponent<PlayerStatsUI>();
			statUI.SetData(total, currentIncrease, nextValue);
		}
	}
	#endregion
	#region Item button
	/// <summary>
	/// Undoes a preview. When a selection was recorded, a non-armour slot with nothing equipped is
	/// detached, the selection goes back to the previously equipped item, and tracking is cleared;
	/// without a rebuild, weapon and block slots then re-equip that item with load set. With a
	/// rebuild, non-armour slots with nothing equipped, and armour that differs from what is
	/// equipped, are detached and the hero is rebuilt. Health is then recomputed from the damage
	/// difference.
	/// </summary>
	private void RemoveAttachedItems(bool recreatePlayer)
	{
		if (mPreviousSelectedItem != null)
		{
			// The slot comes from the previewed item, read before mSelectedItemData is overwritten
			// below.
			ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);

			if (type != ItemEquippable.EquipType.Armor)
			{
				if (mSelectedHeroData.GetItemEquipped(type) == null)
				{
					mSelectedHeroData.RemoveAttachedItem(type, false);
				}
			}

			mSelectedItemData = mPreviousEquippedItem as ItemData;

			mPreviousSelectedItem = null;
			mPreviousEquippedItem = null;

			if (!recreatePlayer)
			{
				if (type == ItemEquippable.EquipType.Weapon || type == ItemEquippable.EquipType.Shield || type == ItemEquippable.EquipType.Defender)
				{
					EquipItem(true);
				}
			}
		}

		if (recreatePlayer)
		{
			ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);
			if (type != ItemEquippable.EquipType.Armor)
			{ 
				if (mSelectedHeroData.GetItemEquipped(type) == null)
				{
					mSelectedHeroData.RemoveAttachedItem(type, false);
				}
			}
			else
			{
				if (mSelectedHeroData.GetItemEquipped(ItemEquippable.EquipType.Armor).Id != mSelectedHeroData.GetItemAttached(ItemEquippable.EquipType.Armor).Id)
				{ 
					mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Armor, false);
				}
			}

			mSelectedHeroData.CreatePlayerFromTempData();
		}

		mBaseHealthDifference = mSelectedHeroData.Config.Stats.TotalHp - mSelectedHeroData.Config.Stats.CurrentHp;
		// Keeps damage constant: a difference of 30 and a precalculated health of 150 give a
		// current health of 120.
		mCurrentHealth = mSelectedHeroData.GetPreCalculatedHealth() - mBaseHealthDifference;
	}
	/// <summary>
	/// Set whenever the player leaves for another screen. It stops SetModelBeforeCamera from
	/// playing the upgrade sound, and OnEnable clears it.
	/// </summary>
	bool mPlayerStoreNotVisible = false;
	/// <summary>
	/// Leaves for the world map. It reverts previews with a rebuild, calls Destroy, and then the
	/// world map reloads its menus. The revert must come before Destroy, which nulls the hero.
	/// </summary>
	private void ProcessMapButton(UIImageButton button, string userData)
	{ 
		mPlayerStoreNotVisible = true;

		Main.Instance.UITopBar.gameObject.SetActive(true);
		FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		if (worldMap != null)
		{
			worldMap.DestroyStoreEffects();
			RemoveAttachedItems(true);
			Destroy();
			
			worldMap.WorldMapUIManager.DestroyStack();
			worldMap.LoadMainMenu();
			
			worldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
			worldMap.LoadWorldMapMenu();
		}
	}

	private void ProcessBackButton(UIImageButton button, string userData)
	{
		mPlayerStoreNotVisible = true;

		GotoBackToPreviousWorldMapUI();
	}

	/// <summary>
	/// Runs before a page switch. In Upgrade, the previewed level is stepped back and the item
	/// re-equipped with load, and the hero is rebuilt for armour. Otherwise the download bar is
	/// removed and previews are reverted; on Armour the model is rebuilt when the upgrade flag is
	/// set or the selected item differs from the armour recorded for the page. pageChange clears
	/// the selection.
	/// </summary>
	private void ResetCharacter(bool pageChange)
	{
		if (mItemState == ItemState.Upgrade)
		{
			mSelectedItemUpgradeLevel--;

			ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);
			EquipItem(true);

			if (type == ItemEquippable.EquipType.Armor)
			{
				mSelectedHeroData.CreatePlayerFromTempData();
			}
		}
		else
		{
			DestroyDownloadUI();

			if (mPageID != PageID.None)
			{
				if (mPageID == PageID.Armour)
				{
					bool recreatePlayer = (mUpgardePageVisited || mEquippedItemInArmorPage.Id != mSelectedItemData.ObjectID);
					RemoveAttachedItems(recreatePlayer);
				}
				else
				{
					RemoveAttachedItems(false);
				}

				if (pageChange == true)
				{
					mSelectedItemData = null;
				}

				SetStatusOfBackButton(true);
			}
		}
	}
	#endregion

	#region private void ProcessButton(UIImageButton button, string userData)

	/// <summary>
	/// Back-button path. It removes the preview from the current item's slot (armour only when the
	/// attached armour differs from the equipped one) and rebuilds the hero. It then tears the
	/// screen down and calls DestroyTOS on the world map UI manager.
	/// </summary>
	private void GotoBackToPreviousWorldMapUI()
	{
		ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);
		if (type != ItemEquippable.EquipType.Armor)
		{
			mSelectedHeroData.RemoveAttachedItem(type, true);
		}
		else
		{
			if (mSelectedHeroData.GetItemEquipped(ItemEquippable.EquipType.Armor).Id != mSelectedHeroData.GetItemAttached(ItemEquippable.EquipType.Armor).Id)
			{
				mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Armor, true);
			}
		}
		mSelectedHeroData.CreatePlayerFromTempData();

		Main.Instance.UITopBar.gameObject.SetActive(true);
		
		FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
		if (worldMap != null)
		{
			worldMap.DestroyStoreEffects();
			Destroy();
			worldMap.WorldMapUIManager.DestroyTOS();
		}
	}

	/// <summary>
	/// Opens the bank over the store. Previews are reverted and the model is hidden, but Destroy is
	/// not called, so the hero and the camera stay.
	/// </summary>
	private void ProcessBankButton(UIImageButton button, string userData)
	{
		mPlayerStoreNotVisible = true;

		RemoveAttachedItems(true);
		DestroyDownloadUI();

		Main.Instance.IsLastMapAMultiplayerEvent = false;
		FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

		mSelectedHeroData.Model.SetActive(false, true);

		worldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
		worldMap.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
	}


	/// <summary>
	/// Lights exactly one root button glow for "Armor", "Weapon" or "Block"; any other name leaves
	/// all glows as they were.
	/// </summary>
	void SetGlowStatusForRootButtonIcon(string buttonName)
	{
		UIImageButton armorButton = GetButton("Armor");
		UIImageButton weaponButton = GetButton("Weapon");
		UIImageButton blockButton = GetButton("Block");

		GameObject armorGlow = HdGameObjectUtils.FindChildRecursively(armorButton.gameObject, "glowBG");
		GameObject weaponGlow = HdGameObjectUtils.FindChildRecursively(weaponButton.gameObject, "glowBG");
		GameObject blockGlow = HdGameObjectUtils.FindChildRecursively(blockButton.gameObject, "glowBG");

		if (buttonName == "Armor")
		{
			armorGlow.SetActive(true);
			weaponGlow.SetActive(false);
			blockGlow.SetActive(false);
		}
		else if (buttonName == "Weapon")
		{
			armorGlow.SetActive(false);
			weaponGlow.SetActive(true);
			blockGlow.SetActive(false);
		}
		else if (buttonName == "Block")
		{
			armorGlow.SetActive(false);
			weaponGlow.SetActive(false);
			blockGlow.SetActive(true);
		}
	}

	/// <summary>
	/// Routes every scene button by its name. A page button does nothing when its page is already
	/// open. Otherwise it calls ResetCharacter while mPageID still names the old page, records the
	/// old page for the camera blend, then switches. Block opens Shield for WeaponAndShield heroes
	/// and Defender otherwise.
	/// </summary>
	private void ProcessButton(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

		if (userData == "Armor")
		{
			if (mPageID == PageID.Armour)
			{
				return;
			}

			ResetCharacter(true);

			mPreviousPageID = mPageID;
			mPageID = PageID.Armour;

			DestroyDownloadUI();
			OnPageChange(false);
		}
		else if (userData == "Block")
		{
			if (mPageID == PageID.Shield || mPageID == PageID.Defender)
			{
				return;
			}

			ResetCharacter(true);

			mPreviousPageID = mPageID;
			if (mSelectedHeroData.HeroData.FightStyle == CombatEnums.FightStyles.WeaponAndShield)
			{
				mPageID = PageID.Shield;
			}
			else
			{
				mPageID = PageID.Defender;
			}

			DestroyDownloadUI();
			OnPageChange(false);

		}
		else if (userData == "Weapon")
		{
			if (mPageID == PageID.Weapons)
			{
				return;
			}

			ResetCharacter(true);

			mPreviousPageID = mPageID;
			mPageID = PageID.Weapons;

			DestroyDownloadUI();
			OnPageChange(false);
		}
		else if (userData == "HeroButton")
		{
			FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;
			if (worldMap != null)
			{
				mPlayerStoreNotVisible = true;
				worldMap.DestroyStoreEffects();
				RemoveAttachedItems(true);
				Destroy();
				worldMap.WorldMapUIManager.DestroyTOS();

				worldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
				worldMap.LoadAllHeroStoreScreen();

				Main.Instance.UITopBar.SetStateForMoreGameButtons(true);
			}
		}
		else if (userData == "HCBuyButton")
		{
			// The hard-currency button pays with hard currency only; SCBuyButton pays with soft
			// currency only.
			BuyOrUpgradeItem(false,true);
		}
		else if (userData == "SCBuyButton")
		{
			BuyOrUpgradeItem(true, false);
		}
		else if (userData == "ItemStatus")
		{
			// The status button equips an owned item, or opens the upgrade preview for an equipped
			// one.
			if (mItemState == ItemState.Equip)
			{
				EquipItem();
			}
			else if (mItemState == ItemState.Equipped)
			{
				ShowUpgradeItem();
			}
		}
		else if (userData == "AttackRuleButton")
		{
			// Rule buttons pass hidePrevHintBox, so a second tap on the same button hides the
			// hint.
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Attack, mAttackRuleParent.transform, 0, true);
		}
		else if (userData == "HealthRuleButton")
		{
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Health, mHealthRuleParent.transform, 1, true);
		}
		else if (userData == "StaminaRuleButton")
		{
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Stamina, mStaminaRuleParent.transform, 2, true);
		}
	}

	/// <summary>
	/// Finds the first constraint whose Hero rule targets this hero and shows health, stamina and
	/// attack status from it. With no match, or with recommendations ignored, all three are hidden.
	/// useAttachedItem is passed through to StatusOfRule.
	/// </summary>
	void ShowRuleStatus(bool useAttachedItem = false)
	{
		BattleData data = Main.Instance.playerProfile.LabourManager.CurrentBattleData;

		Rule rule = null;

		for (int i = 0; i < data.ConstraintData.Count; i++)
		{
			rule = data.ConstraintData[i].GetRule(RuleProperty.Hero);
			if (rule.TargetData == mSelectedHeroData.ObjectId)
			{
				break;
			}

			rule = null;
		}

		if (rule == null || mIgnoreRecommendationSystem == true)
		{
			StatusOfRule status = mHealthRuleParent.GetComponent<StatusOfRule>();
			status.HideRuleStatus();

			status = mStaminaRuleParent.GetComponent<StatusOfRule>();
			status.HideRuleStatus();

			status = mAttackRuleParent.GetComponent<StatusOfRule>();
			status.HideRuleStatus(); 
		}
		else
		{
			StatusOfRule status = mHealthRuleParent.GetComponent<StatusOfRule>();
			status.ShowRuleStatus(rule, RuleProperty.Health, false, useAttachedItem, false);

			status = mStaminaRuleParent.GetComponent<StatusOfRule>();
			status.ShowRuleStatus(rule, RuleProperty.Stamina, false, useAttachedItem, false);

			status = mAttackRuleParent.GetComponent<StatusOfRule>();
			status.ShowRuleStatus(rule, RuleProperty.Attack, false, useAttachedItem, false);
		}
	}

	/// <summary>
	/// Hides the hint box when the parent rule has a rule for the property.
	/// </summary>
	void HideHint(Rule parentRule, RuleProperty type)
	{
		Rule rule = null;
		rule = parentRule.GetRule(type);

		if (rule != null)
		{
			mHintsObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the hint for the selected item's slot: weapon to attack (0), armour to health (1),
	/// shield or defender to stamina (2).
	/// </summary>
	void ShowHints()
	{
		ItemEquippable.EquipType type = ItemData.GetEquipType(mSelectedItemData as ItemData);
		if (type == ItemEquippable.EquipType.Weapon)
		{
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Attack, mAttackRuleParent.transform, 0);
		}
		else if (type == ItemEquippable.EquipType.Armor)
		{
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Health, mHealthRuleParent.transform, 1);
		}
		else if (type == ItemEquippable.EquipType.Defender || type == ItemEquippable.EquipType.Shield)
		{
			ShowHints(Main.Instance.playerProfile.LabourManager.CurrentBattleData.GetParentRule(mSelectedHeroData.ObjectId), RuleProperty.Stamina, mStaminaRuleParent.transform, 2);
		}
	}

	/// <summary>
	/// Shows or toggles the hint box for one property. The box is hidden when there is no parent
	/// rule or no parent, when recommendations are ignored, when there is no rule for the property,
	/// or when the rule already passes both Required and Recommended.
	/// </summary>
	void ShowHints(Rule parentRule, RuleProperty type, Transform parent, int id, bool hidePrevHintBox = false)
	{
		if (parentRule == null || parent == null || mIgnoreRecommendationSystem == true)
		{
			mHintsObject.SetActive(false);

			mPrevId = -1;
			return;
		}

		Rule rule = parentRule.GetRule(type);
		if (rule == null)
		{
			mHintsObject.SetActive(false);
			return;
		}

		if (rule.IsValid(Condition.Required, false, false))
		{
			if (rule.IsValid(Condition.Recommended, false, false))
			{
				mHintsObject.SetActive(false);
				return;
			}
		}

		mHintsObject.SetActive(true);

		// Toggle example for the attack button: the first tap shows the box and stores 0; the
		// second hides it and resets to -1; the third shows it again. Calls without
		// hidePrevHintBox leave the box shown.
		if (mPrevId != id)
		{
			mPrevId = id;
		}
		else
		{
			if (hidePrevHintBox == true)
			{
				mHintsObject.SetActive(!mHintsObject.activeSelf);

				if (mHintsObject.activeSelf == false)
				{
					mPrevId = -1;
				}
			}
		}

		// Takes the world position from the rule parent, then sets local depth -9, so the box sits
		// at a fixed depth whatever the parent's depth.
		Vector3 pos = parent.position;
		mHintsObject.transform.position = pos;

		pos = mHintsObject.transform.localPosition;
		pos.z = -9.0f;

		mHintsObject.transform.localPosition = pos;

		GameObject textObject = HdGameObjectUtils.FindChildRecursively(mHintsObject, "Text");
		if (textObject != null)
		{
			UISysFontLabel label = textObject.GetComponent<UISysFontLabel>();
			label.FontSize = 18;

			InventoryItem weapon = mSelectedHeroData.GetItemEquipped(ItemEquippable.EquipType.Weapon);

			// The rule text gets health, attack and stamina as integers and weapon accuracy as a
			// percentage; an accuracy of 0.85 becomes 85.
			label.Text = rule.GetText((int)mSelectedHeroData.GetPreCalculatedHealth(), (int)mSelectedHeroData.GetPreCalculatedAttack(), (int)mSelectedHeroData.GetPreCalculatedStamina(), (int)(weapon.Accuracy * 100.0f));
			label.ForceUpdate = false;
		}
	}
	#endregion

	/// <summary>
	/// Confirmation popup; "#" in its text becomes the total of paid and free health potions.
	/// </summary>
	void ShowHealthPotionPopUp()
	{
		PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
		popup.SetTitle(LocaleManager.GetString("potion"));

		string info = LocaleManager.GetString("potion_confirmation");

		int amount = Main.Instance.playerProfile.PlayerInventory.GetItemAmount("HealthPotion") + Main.Instance.playerProfile.PlayerInventory.GetItemAmount("FreeHealthPotion");

		info = info.Replace("#", amount.ToString());

		popup.SetUserText(info);

		popup.SetDelegates(OnConsumePotion, OnNoButtonPressed, null, null);
	}

	/// <summary>
	/// Tries a free potion first and falls back to a paid one. On success it applies the potion
	/// amount, saves and refreshes mCurrentHealth from CurrentHp. The popup closes either way.
	/// </summary>
	void OnConsumePotion(object userData)
	{
		ItemPotion itemPotion = Singleton<HdItemDataManager>.Instance.GetDataById("FreeHealthPotion") as ItemPotion;
		bool success = Main.Instance.playerProfile.CosumePotion(itemPotion);

		if (success == false)
		{
			itemPotion = Singleton<HdItemDataManager>.Instance.GetDataById("HealthPotion") as ItemPotion;
			success |= Main.Instance.playerProfile.CosumePotion(itemPotion);
		}

		if (success)
		{
			Main.Instance.playerProfile.PlayerManager.ConsumeHealthPotion(itemPotion.Amount);

			Main.Instance.playerProfile.Save();

			mCurrentHealth = mSelectedHeroData.Config.Stats.CurrentHp;
			SetHeroDetail();
		}

		Main.Instance.PopUpUIManager.DestroyTOS();
	}

	#region BuyorUpgradeItem

	/// <summary>
	/// Entry point for the buy buttons. It counts as an upgrade when the previewed level is above
	/// 0. The price is GetCost(level), replaced by the sale prices for a level 0 item on sale. A
	/// hard-currency purchase of an item with no hard price converts its soft price. Short funds
	/// open the upsell popup; with enough funds, upgrades go straight through and purchases ask for
	/// confirmation.
	/// </summary>
	void BuyOrUpgradeItem(bool useSoftcurrency, bool useHardCurrency)
	{
		bool upgrade = (mSelectedItemUpgradeLevel > 0);
		string title;

		if (upgrade == true)
		{
			title = "upgrade_confirmation_title";
		}
		else
		{
			title = "buy_confirmation_title";
		}

		Cost cost = new Cost();
		cost += mSelectedItemData.GetCost(mSelectedItemUpgradeLevel);

		if (mSelectedItemUpgradeLevel == 0 && mSelectedItemData.IsSaleAvailable == true)
		{
			cost.SoftCurrency = mSelectedItemData.Stat.SalesSoftCurrency;
			cost.HardCurrency = mSelectedItemData.Stat.SalesHardCurrency;
		}

		int softCurrency = cost.SoftCurrency;
		int hardCurrency = cost.HardCurrency;

		string popUpTextKey = string.Empty;
		if (useHardCurrency)
		{
			// Example: a soft price of 500 and a hard price of 0 make a hard-currency purchase
			// cost ConvertSCToHC(500).
			if (hardCurrency <= 0)
			{
				hardCurrency = HdUtils.ConvertSCToHC(softCurrency);
			}
		}

		if ((useSoftcurrency == true && softCurrency > Main.Instance.playerProfile.CurrentSoftCurrency) ||
			(useHardCurrency == true && hardCurrency > Main.Instance.playerProfile.CurrentHardCurrency))
		{
			popUpTextKey = "CurrencyUpsellTip";
            if(useHardCurrency && hardCurrency > Main.Instance.playerProfile.CurrentHardCurrency)
            {
                PluginUtils.TrackInsufficientFundsHc();
            }

			PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
			popup.SetDelegates(OnNoMoneyYesButtonPressed, OnNoMoneyNoButtonPressed, null, null);

			popup.SetTitle(LocaleManager.GetString(title));
			popup.SetUserText(string.Format(LocaleManager.GetString(popUpTextKey), mSelectedItemData.Name, (mSelectedItemUpgradeLevel + 1)));
		}
		else
		{
			// The payment choice travels as text, for example "True,False" for soft currency, and
			// the string overload parses it back.
			string data = string.Format("{0},{1}", useSoftcurrency, useHardCurrency);
			if (upgrade == true)
			{
				BuyOrUpgradeItem(data);
			}
			else
			{
				popUpTextKey = "buy_user_data";

				PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
				popup.SetDelegates(OnYesButtonPressed, OnNoButtonPressed, data, null);

				popup.SetTitle(LocaleManager.GetString(title));
				popup.SetUserText(string.Format(LocaleManager.GetString(popUpTextKey), mSelectedItemData.Name, (mSelectedItemUpgradeLevel + 1)));
			}
		}
	}

	/// <summary>
	/// Sends the player to the bank from the upsell popup, hiding the model without tearing the
	/// screen down.
	/// </summary>
	void OnNoMoneyYesButtonPressed(object userData)
	{
		mPlayerStoreNotVisible = true;

		Main.Instance.PopUpUIManager.DestroyTOS();

		DestroyDownloadUI();

		Main.Instance.IsLastMapAMultiplayerEvent = false;
		FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

		mSelectedHeroData.Model.SetActive(false, true);

		worldMap.WorldMapUIManager.SetVisibilityOfTOS(false);
		worldMap.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
	}

	void OnNoMoneyNoButtonPressed(object userData)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();
	}


	void OnYesButtonPressed(object userData)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();
		BuyOrUpgradeItem((string)userData);
	}

	/// <summary>
	/// Completes the purchase. Its cost rule matches the other overload and SetTextForItemButton,
	/// so a price change must be made in all three. For an upgrade, the inventory entry's level is
	/// set first; AddItem then records the item at that level.
	/// </summary>
	void BuyOrUpgradeItem(string data)
	{
		string[] DataArray = data.Split(',');
		bool useSoftcurrency = bool.Parse(DataArray[0]);
		bool useHardCurrency = bool.Parse(DataArray[1]);
	
		Cost cost = new Cost();
		cost += mSelectedItemData.GetCost(mSelectedItemUpgradeLevel);

		if (mSelectedItemUpgradeLevel == 0 && mSelectedItemData.IsSaleAvailable == true)
		{
			cost.SoftCurrency = mSelectedItemData.Stat.SalesSoftCurrency;
			cost.HardCurrency = mSelectedItemData.Stat.SalesHardCurrency;
		}
		
		PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
		if (mSelectedItemUpgradeLevel > 0)
		{
			InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);
			itemInInventory.SetUpgrade(mSelectedItemUpgradeLevel);
		}

		Main.Instance.playerProfile.PlayerInventory.AddItem(new InventoryItem(mSelectedItemData, mSelectedItemUpgradeLevel, 1));
		
		ItemData.ItemType itemType = ItemData.GetItemType(mSelectedItemData);

		// Non-equippables are charged under their analytics category. Equippables are charged
		// under their slot name with the upgrade flag, and an upgrade also sets the tutorial's
		// IsAnyUpgradeDone.
		if (itemType != ItemData.ItemType.Equippable)
		{
			Main.Instance.playerProfile.ApplyCost(cost, mSelectedItemData.ObjectID, mSelectedItemData.AnalyticsCategory, useSoftcurrency, useHardCurrency, false);
		}
		else
		{
			ItemEquippable.EquipType itemAnalyticsType = ItemData.GetEquipType(mSelectedItemData);

			bool isUpgrade = true;
			if (mSelectedItemUpgradeLevel == 0)
			{
				isUpgrade = false;
			}
			else
			{
				Singleton<TutorialManager>.Instance.IsAnyUpgradeDone = true;
			}

			Main.Instance.playerProfile.ApplyCost(cost, mSelectedItemData.ObjectID, itemAnalyticsType.ToString(), useSoftcurrency, useHardCurrency, isUpgrade);


			// Particles play at the rule parent of the slot's stat: health for armour, attack for
			// a weapon, stamina for a shield or defender.
			if (itemAnalyticsType == ItemEquippable.EquipType.Armor)
			{
				PlayParticleForBuyItem(mHealthRuleParent);
			}

			if (itemAnalyticsType == ItemEquippable.EquipType.Weapon)
			{
				PlayParticleForBuyItem(mAttackRuleParent);
			}

			if (itemAnalyticsType == ItemEquippable.EquipType.Shield || itemAnalyticsType == ItemEquippable.EquipType.Defender)
			{
				PlayParticleForBuyItem(mStaminaRuleParent);
			}
		}

		// A bought or upgraded equippable is equipped at once, with a sound, reset upgrade
		// transforms and the buy animation.
		if (ItemData.GetItemType(mSelectedItemData) == ItemData.ItemType.Equippable)
		{
			mItemState = ItemState.Equipped;
			EquipItem();

			Main.Instance.PreLoadedSounds.GameplaySounds.OnPurchaseSuccess();

			if (mSelectedHeroData.Model != null)
			{
				mSelectedHeroData.Model.ResetUpgradeTranforms();
			}

			PlayUIAnimationForEquippedItem();
		}

		Main.Instance.playerProfile.Save();



		// Removes the sale badge from the item's grid button after the purchase.
		if (mSelectedItemData != null)
		{
			GameObject itemButtonObject = GetItemFromButtonList(mSelectedItemData.ObjectID);

			if (itemButtonObject != null)
			{
				PlayerStoreItemButtonUI itemButtonUI = itemButtonObject.GetComponentInChildren<PlayerStoreItemButtonUI>();

				if (itemButtonUI != null)
				{
					itemButtonUI.SetSaleStatus(false);
				}
			}
		}
	}

	/// <summary>
	/// Moves the emitter under the given rule parent, at its origin, and plays the ParticleSystem
	/// of each direct child. The child count is read once before the loop.
	/// </summary>
	void PlayParticleForBuyItem(GameObject rootPositon)
	{
		mParticleEmitter.transform.parent = null;
		mParticleEmitter.transform.parent = rootPositon.transform;
		mParticleEmitter.transform.localPosition = new Vector3(0, 0, 0);
		for (int i = mParticleEmitter.transform.childCount, j = 0; j < i; j++)
		{
			Transform childParticle = mParticleEmitter.transform.GetChild(j);

			ParticleSystem particle = childParticle.gameObject.GetComponent<ParticleSystem>();
			if (particle != null)
			{
				particle.Play();
			}
		}
	}

	/// <summary>
	/// Armour gets no buy animation here; other slots play the generic one.
	/// </summary>
	void PlayUIAnimationForEquippedItem()
	{
		ItemEquippable.EquipType itemAnalyticsType = ItemData.GetEquipType(mSelectedItemData);

		if (itemAnalyticsType == ItemEquippable.EquipType.Armor)
		{ 
			return;
		}
		PlayHeroBuyAnimation(ItemData.GetEquipType(mSelectedItemData), ModelUpgradeType.None);
	}

	/// <summary>
	/// On a successful in-app purchase, adds one unit of the selected item at level 0 and saves.
	/// The popup closes either way.
	/// </summary>
	void OnIAPBought(string iapID, bool success)
	{
		if (success)
		{
			Main.Instance.playerProfile.AddRewardItem(new InventoryItem(mSelectedItemData, 0, 1));
			Main.Instance.playerProfile.Save();
		}

		Main.Instance.PopUpUIManager.DestroyTOS();
	}

	void OnNoButtonPressed(object userData)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();
	}
	#endregion

	#region AttachItme


	/// <summary>
	/// Guard that lets only one UnloadUnusedAssets pass run at a time.
	/// </summary>
	private bool mUnloadingUnusedAssets = false;

	private void UnloadUnusedAssets()
	{
		if (mUnloadingUnusedAssets)
		{
			return;
		}

		// Runs the coroutine on Main, because Unity stops a coroutine started on this object when
		// the object is deactivated.
		Main.Instance.StartCoroutine(UnloadUnusedAssetsCo());
	}

	private IEnumerator UnloadUnusedAssetsCo()
	{
		mUnloadingUnusedAssets = true;

		AsyncOperation result = Resources.UnloadUnusedAssets();
		while (!result.isDone)
		{
			yield return null;
		}

		mUnloadingUnusedAssets = false;
	}

	/// <summary>
	/// Previews the selected item on the model. It first records what the hero selected in the menu
	/// has equipped in that slot, and for armour what the page should compare against. Non-armour
	/// is attached directly. Armour outside an upgrade is detached, previous armour upgrades are
	/// reset, the new armour is attached and the hero is rebuilt; during an upgrade the armour is
	/// attached without a rebuild. Health is then recomputed, and the panel, button and rule status
	/// refresh using the attached item.
	/// </summary>
	void AttachItem(bool isupgrade = false)
	{
		UnloadUnusedAssets();

		ItemEquippable.EquipType type = ItemEquippable.GetEquipType(mSelectedItemData as ItemEquippable);
		switch (type)
		{
			case ItemEquippable.EquipType.Armor:
			case ItemEquippable.EquipType.Shield:
			case ItemEquippable.EquipType.Weapon:
			case ItemEquippable.EquipType.Defender:
				{
					InventoryItem equippedItem = Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu.GetItemEquipped(type);
					mPreviousEquippedItem = equippedItem.Data;
				}
				break;
		}

		if (type == ItemEquippable.EquipType.Armor)
		{
			mEquippedItemInArmorPage = mSelectedHeroData.GetItemEquipped(ItemEquippable.EquipType.Armor).Data;
		}

		if (ItemData.GetItemType(mSelectedItemData as ItemData) == ItemData.ItemType.Equippable)
		{
			if (isupgrade == false && type == ItemEquippable.EquipType.Armor)
			{
				ItemArmor prevArmor = (ItemArmor)Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu.GetItemEquipped(ItemEquippable.EquipType.Armor).Data;
				
				mSelectedHeroData.RemoveAttachedItem(ItemEquippable.EquipType.Armor, false);

				if (prevArmor.ObjectID != mSelectedItemData.ObjectID)
				{ 
					mSelectedHeroData.ResetPreviousArmorUpgrades();
				}
			}

			if (type != ItemEquippable.EquipType.Armor)
			{
				mSelectedHeroData.AttachItem(new InventoryItem(mSelectedItemData, mSelectedItemUpgradeLevel, 1), true);
			}
			else
			{
				if (isupgrade == false)
				{
					mSelectedHeroData.ResetPreviousArmorUpgrades();

					mSelectedHeroData.AttachItem(new InventoryItem(mSelectedItemData, mSelectedItemUpgradeLevel, 1), false);
					mSelectedHeroData.CreatePlayerFromTempData();
				}
				else
				{
					mSelectedHeroData.AttachItem(new InventoryItem(mSelectedItemData, mSelectedItemUpgradeLevel, 1), true);
				}
			}

			mBaseHealthDifference = mSelectedHeroData.Config.Stats.TotalHp - mSelectedHeroData.Config.Stats.CurrentHp;
			mCurrentHealth = mSelectedHeroData.GetCurrentHealth() - mBaseHealthDifference;

			SetDetailOfItem();
			SetTextForItemButton(type);

			ShowRuleStatus(true);
		}
	}

	/// <summary>
	/// Enters the upgrade preview for the next level; at level 2, for example, the preview shows 3.
	/// The code treats 4 as the top level, so an item at 4 would step to 5 and returns unchanged
	/// instead. The state is set before AttachItem so that SetDetailOfItem keeps it.
	/// </summary>
	void ShowUpgradeItem()
	{
		PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
		InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);

		mSelectedItemUpgradeLevel = itemInInventory.UpgradeLevel;
		int tempLevel = mSelectedItemUpgradeLevel + 1;

		if (tempLevel == 5)
		{
			return;
		}

		mItemState = ItemState.Upgrade;

		mSelectedItemUpgradeLevel = tempLevel;
		AttachItem(true);
	}

	/// <summary>
	/// Equips the selected item for real. For armour it first clears the previous upgrade visuals,
	/// and outside Upgrade the current ones too. It uses the inventory entry when present,
	/// otherwise a new entry at the previewed level. After equipping, it recomputes health and
	/// refreshes the badges of the old and new grid buttons. It then marks the item as both the
	/// previous selection and the previous equipment, takes a new copy, and refreshes the panel,
	/// rules and hints before saving.
	/// </summary>
	void EquipItem(bool load = false)
	{
		if (ItemData.GetItemType(mSelectedItemData as ItemData) == ItemData.ItemType.Equippable)
		{
			ItemEquippable.EquipType type = ItemEquippable.GetEquipType(mSelectedItemData as ItemEquippable);
			
			if (ItemData.GetEquipType(mSelectedItemData as ItemData) == ItemEquippable.EquipType.Armor)
			{
				mSelectedHeroData.ResetPreviousArmorUpgrades();

				if (mItemState != ItemState.Upgrade)
				{
					mSelectedHeroData.ResetCurrentArmorUpgrades();
				}
			}
			PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;

			InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);
			if (itemInInventory == null)
			{
				itemInInventory = new InventoryItem(mSelectedItemData, mSelectedItemUpgradeLevel, 1);
			}
			mSelectedHeroData.EquipItem(itemInInventory, load);

			mBaseHealthDifference = mSelectedHeroData.Config.Stats.TotalHp - mSelectedHeroData.Config.Stats.CurrentHp;
			mCurrentHealth = mSelectedHeroData.Config.Stats.CurrentHp -mBaseHealthDifference;

            if (mPreviousEquippedItem != null)
            {
                GameObject button = GetItemFromButtonList(mPreviousEquippedItem.ObjectID);

                if (button != null)
                {
                    PlayerStoreItemButtonUI playStoreItemButtonUI = button.GetComponentInChildren<PlayerStoreItemButtonUI>();
                    if (playStoreItemButtonUI != null)
                    {
                        playStoreItemButtonUI.SetItemStatus();
                    }
                }
            }

			if (mSelectedItemData != null)
			{
				GameObject itemButtonObject = GetItemFromButtonList(mSelectedItemData.ObjectID);

				if (itemButtonObject != null)
				{
					PlayerStoreItemButtonUI itemButton = itemButtonObject.GetComponentInChildren<PlayerStoreItemButtonUI>();

					if (itemButton != null)
					{
						itemButton.SetItemStatus();
					}
				}
			}

			mPreviousSelectedItem = mSelectedItemData;
			mPreviousEquippedItem = mSelectedItemData;

			mSelectedHeroData.CreateDeepCopy();

			if (type == ItemEquippable.EquipType.Armor)
			{
				if (mPreviousEquippedItem.ObjectID != mSelectedItemData.ObjectID)
				{ 
					mSelectedHeroData.CreatePlayerFromTempData();
				}
			}

			mItemState = ItemState.Equipped;

			Main.Instance.PreLoadedSounds.GameplaySounds.OnEquipItem();
			SetDetailOfItem();
			SetTextForItemButton(type);

			ShowRuleStatus(false);
			ShowHints();

			Main.Instance.playerProfile.Save();
		}
	}

	/// <summary>
	/// Shows or hides the first button named ItemStatus.
	/// </summary>
	void SetStatusOfItemButton(bool status)
	{
		for(int i=0; i < mAllButtons.Count; i++)
		{
			if(mAllButtons[i].gameObject.name=="ItemStatus")
			{
				mAllButtons[i].gameObject.SetActive(status);
				break;
			}
		}
	}

	/// <summary>
	/// Turns mItemState into panel contents; at most one block matches per call. Equipped shows the
	/// item as fully upgraded at owned level 4 and hides the button, and otherwise offers an
	/// upgrade. Equip shows the owned banner and the equip button. Upgrade shows the level out of 5
	/// and its prices. Buy shows the level 0 price, with sale prices applied. BeyondLevel names the
	/// required labour by number and localised name.
	/// </summary>
	void SetTextForItemButton(ItemEquippable.EquipType type)
	{
		string text = string.Empty;

		if (mItemState == ItemState.Equipped)
		{
			text = LocaleManager.GetString("equippedButton");
			mStatusTextOnBanner.Text = text;
			mStatusTextOnBanner.ForceUpdate = false;

			mTopPanel.SetActive(true);

			mBottomPanelBackground.SetActive(true);

			mEquipIcon.SetActive(true);
			mOwnedIcon.SetActive(false);
			mUpgradeIcon.SetActive(false);
			mEquipAndOwnBG.SetActive(true);
			
			int skillLevel = 0;
			PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
			InventoryItem itemInInventory = inv.GetItem(mSelectedItemData.Id);

			if (itemInInventory != null)
			{
				skillLevel = itemInInventory.UpgradeLevel;
			}
			
			// 4 is the highest level; ShowUpgradeItem does not go on to 5.
			if (skillLevel == 4)
			{
				mItemStatusButtonText.Text = string.Empty;
				mItemStatusButtonText.ForceUpdate = false;

				SetStatusOfItemButton(false);
				mItemTitle.Text = LocaleManager.GetString("fully_upgraded");
				mItemTitle.ForceUpdate = false;

				mItemStatusDesc.Text = string.Empty;
				mItemStatusDesc.ForceUpdate = false;
			}
			else
			{ 
				mItemStatusButtonText.Text = LocaleManager.GetString("upgrade_button");
				mItemStatusButtonText.ForceUpdate = false;

				SetStatusOfItemButton(true);
				mItemTitle.Text = LocaleManager.GetString(mSelectedItemData.Name);
				mItemTitle.ForceUpdate = false;

				mItemStatusDesc.Text = string.Empty;
				mItemStatusDesc.ForceUpdate = false;
			}

			SetStatusForBuyItem(false);

			mUpgradeRoot.SetActive(false);
		}

		if (mItemState == ItemState.Equip)
		{
			text = LocaleManager.GetString("owned");
			mStatusTextOnBanner.Text = text;

			mTopPanel.SetActive(true);

			mBottomPanelBackground.SetActive(true);

			mItemStatusButtonText.Text = LocaleManager.GetString("equipButton");
			mItemStatusButtonText.ForceUpdate = false;

			SetStatusForBuyItem(false);
			SetStatusOfItemButton(true);

			mUpgradeRoot.SetActive(false);

			mEquipIcon.SetActive(false);
			mOwnedIcon.SetActive(true);
			mUpgradeIcon.SetActive(false);
			mEquipAndOwnBG.SetActive(false);

			mItemTitle.Text= LocaleManager.GetString(mSelectedItemData.Name);
			mItemTitle.ForceUpdate = false;

			mItemStatusDesc.Text = string.Empty;
			mItemStatusDesc.ForceUpdate = false;
		}

		if (mItemState == ItemState.Upgrade)
		{
			mStatusTextOnBanner.Text = LocaleManager.GetString("upgrade_button");
			mStatusTextOnBanner.ForceUpdate = false;
			mTopPanel.SetActive(true);

			mBottomPanelBackground.SetActive(true);

			mItemStatusButtonText.Text = string.Empty;
			mItemStatusButtonText.ForceUpdate = false;
			SetStatusOfItemButton(false);

			mItemTitle.Text = string.Empty;
			mItemTitle.ForceUpdate = false;

			mItemStatusDesc.Text = string.Empty; ;
			mItemStatusDesc.ForceUpdate = false;

			mEquipIcon.SetActive(false);
			mOwnedIcon.SetActive(false);
			mUpgradeIcon.SetActive(true);
			mEquipAndOwnBG.SetActive(true);

			if (mSelectedItemUpgradeLevel == 5)
			{
				SetStatusForBuyItem(false);
				mUpgradeRoot.SetActive(false);
			}
			else
			{
				string info = string.Format(LocaleManager.GetString("UpgradeItemText"), (mSelectedItemUpgradeLevel + 1), 5);
				mUpgradeRoot.SetActive(true);
				mUpgradeName.Text = info;
				mUpgradeName.ForceUpdate = false;
				SetStatusForBuyItem(true);

				// Price display: a soft price shows both labels, converting the hard price from
				// the soft one when there is none. A price in hard currency only clears the soft
				// label, and a price with neither shows "0" in both.
				Cost cost =  mSelectedItemData.GetCost(mSelectedItemUpgradeLevel);

				if (cost.SoftCurrency > 0)
				{
					int hcCost = cost.HardCurrency;
					if (hcCost <= 0)
					{
						hcCost = HdUtils.ConvertSCToHC(cost.SoftCurrency);
					}

					mHCText.Text = HdUtils.GetStringForCostAmount(hcCost);
					mSCText.Text = HdUtils.GetStringForCostAmount(cost.SoftCurrency);
				}
				else if (cost.HardCurrency > 0)
				{
					mHCText.Text = HdUtils.GetStringForCostAmount(cost.HardCurrency);
					mSCText.Text = string.Empty;
				}
				else
				{
					mHCText.Text = "0";
					mSCText.Text = "0";
				}
			}
		}

		if (mItemState == ItemState.Buy)
		{
			mStatusTextOnBanner.Text = LocaleManager.GetString("BuyItemTopText");
			mTopPanel.SetActive(true);

			mBottomPanelBackground.SetActive(true);

			mItemTitle.Text =string.Empty; 
			mItemTitle.ForceUpdate = false;

			mItemStatusDesc.Text = string.Empty; 
			mItemStatusDesc.ForceUpdate = false;

			mUpgradeRoot.SetActive(true);

			mUpgradeName.Text = LocaleManager.GetString("BuyItemText");
			mUpgradeName.ForceUpdate = false;

			mEquipIcon.SetActive(false);
			mOwnedIcon.SetActive(false);
			mUpgradeIcon.SetActive(false);
			mEquipAndOwnBG.SetActive(false);

			mItemStatusButtonText.Text = string.Empty;
			mItemStatusButtonText.ForceUpdate = false;
			SetStatusOfItemButton(false);

			SetStatusForBuyItem(true);

			Cost cost = new Cost();
			cost += mSelectedItemData.GetCost(0);

			if (mSelectedItemUpgradeLevel == 0 && mSelectedItemData.IsSaleAvailable == true)
			{
				cost.SoftCurrency = mSelectedItemData.Stat.SalesSoftCurrency;
				cost.HardCurrency = mSelectedItemData.Stat.SalesHardCurrency;
			}

			if (cost.SoftCurrency > 0)
			{
				int hcCost = cost.HardCurrency;
				if (hcCost <= 0)
				{
					hcCost = HdUtils.ConvertSCToHC(cost.SoftCurrency);
				}

				mHCText.Text = HdUtils.GetStringForCostAmount(hcCost);
				mSCText.Text = HdUtils.GetStringForCostAmount(cost.SoftCurrency);
			}
			else if (cost.HardCurrency > 0)
			{
				mHCText.Text = HdUtils.GetStringForCostAmount(cost.HardCurrency);
				mSCText.Text = string.Empty;
			}
			else
			{
				mHCText.Text = "0";
				mSCText.Text = "0";
			}
		}

		if (mItemState == ItemState.BeyondLevel)
		{
			text = LocaleManager.GetString("reach_level");
			// The package is looked up at UnlockedFromLabour - 1, so labour 5 reads index 4.
			LabourPackageData packageData = Singleton<HdLabourPackageDataManager>.Instance.GetLabourPackageByIndex(((ItemData)mSelectedItemData).UnlockedFromLabour - 1);
			string different = LocaleManager.GetString(packageData.LabourId);

			mItemTitle.Text = string.Empty;
			mItemTitle.ForceUpdate = false;

			mItemStatusDesc.Text = string.Format(text, mSelectedItemData.UnlockedFromLabour, different);
			mItemStatusDesc.ForceUpdate = false;

			mEquipIcon.SetActive(false);
			mOwnedIcon.SetActive(false);
			mUpgradeIcon.SetActive(false);
			mEquipAndOwnBG.SetActive(false);

			mStatusTextOnBanner.Text = LocaleManager.GetString(string.Empty);
			mStatusTextOnBanner.ForceUpdate = false;

			mTopPanel.SetActive(true);

			mBottomPanelBackground.SetActive(true);

			SetStatusForBuyItem(false);
			SetStatusOfItemButton(false);

			mUpgradeRoot.SetActive(false);
		}
	}

	void SetStatusOfBackButton(bool active)
	{
		Main.Instance.UITopBar.SetStatusForBackButton(active);
	}
	#endregion

	#region Download

	/// <summary>
	/// Builds "&lt;server folder&gt;/&lt;bundle path&gt;&lt;extension&gt;" for the item's bundle.
	/// Every non-empty path is tried with ".fbx" appended, and the last one that has an owning
	/// bundle wins. The result is empty when no path has one.
	/// </summary>
	string GetBundleKeyForItem(ItemEquippable itemData)
	{
		string path = string.Empty;

		for (int i = 0; i < itemData.AssetInfo.Count; i++)
		{
			for (int j = 0; j < itemData.AssetInfo[i].Paths.Count; j++)
			{
				string key = itemData.AssetInfo[i].Paths[j];
				if (string.IsNullOrEmpty(key) == false)
				{
					key += ".fbx";

					string owningBundle = BundleManager.Instance.GetOwningBundle(key);
					if (string.IsNullOrEmpty(owningBundle) == false)
					{
						string bundleFile = string.Format("{0}{1}", BundleManager.Instance.GetBundlePath(owningBundle), HdBundleConfigData.BundleFileExtension);
						path = string.Format("{0}/{1}", HdBundleConfigData.ServerBundleFolder, bundleFile);
					}
				}
			}
		}

		return path;
	}

	/// <summary>
	/// Starts or resumes fetching the selected item's bundle. If the bundle is missing and the game
	/// is online, the load starts unless the item is already tracked, or restarts if it is tracked
	/// but not downloading; the bar appears either way. If the bundle is already cached, the item
	/// is attached, and a wait popup is shown while armour loads.
	/// </summary>
	void StartDownload()
	{
		string bundleKey = GetBundleKeyForItem(mSelectedItemData as ItemEquippable);

		bool isPresent = Singleton<CacheManager>.Instance.IsFilePresentInLocalManifest(bundleKey);

		if (!isPresent)
		{
			SetStatusOfItemButton(false);

			if (Singleton<CacheManager>.Instance.OfflineMode == false)
			{
				if (Main.Instance.PackageDataManager.IsDownloadingItem(mSelectedItemData.ObjectID) == false)
				{
					Singleton<CacheManager>.Instance.LoadFileAsync(bundleKey, OnDownloadCompleted, true, true);
					Main.Instance.PackageDataManager.AddToStoreDownloadingItem(mSelectedItemData.ObjectID, bundleKey);
				}
				else if (Singleton<CacheManager>.Instance.IsDownloading(bundleKey) == false)
				{
					Singleton<CacheManager>.Instance.LoadFileAsync(bundleKey, OnDownloadCompleted, true, true);
				}
			}

			ShowDownloadBarForItem(mSelectedItemData.Name, bundleKey);
		}
		else
		{
			AttachItem(false);

			if (mSelectedHeroData.Model.IsWaitingForLoad)
			{
				mSelectedHeroData.Model.onItemLoaded += OnLoadingCompleted;
				ShowDownloadingPopUp(LocaleManager.GetString("loading"), LocaleManager.GetString("loading_item"));
			}
		}
	}

	/// <summary>
	/// Download bar and its widgets, created lazily by ShowDownloadBarForItem. A null
	/// mDownloadInfoUI means there is no bar, which UpdateItemDownloadInfo checks.
	/// </summary>
	GameObject mDownloadInfoUI = null; UISlider mDownloadSlider = null; UISysFontLabel mDownloadInfoLabel = null; UISysFontLabel mDownloadInfoTitle = null;

	public GameObject mDownloaderPivot;

	/// <summary>
	/// Creates the bar once under the pivot and caches its slider and labels. It then clears the
	/// item text and the buy panel and fills in progress straight away.
	/// </summary>
	void ShowDownloadBarForItem(string displayName, string bundleKey)
	{
		if (mDownloadInfoUI == null)
		{
			mDownloadInfoUI = Instantiate(HdResources.Load("Core/Prefabs/WorldMapScene/DownloadInfoBar", null)) as GameObject;
			Utils.SetParent(mDownloadInfoUI.transform, mDownloaderPivot.transform);

			mDownloadSlider = mDownloadInfoUI.GetComponentInChildren<UISlider>();
			mDownloadInfoLabel = mDownloadInfoUI.transform.Find("LevelText").GetComponent<UISysFontLabel>();
			mDownloadInfoTitle	= mDownloadInfoUI.transform.Find("Title").GetComponent<UISysFontLabel>();
		}

		mItemTitle.Text = string.Empty;
		mItemTitle.ForceUpdate = false;

		mItemStatusDesc.Text = string.Empty; 
		mItemStatusDesc.ForceUpdate = false;

		mEquipIcon.SetActive(false);
		mEquipAndOwnBG.SetActive(false);
		mOwnedIcon.SetActive(false);

		mStatusTextOnBanner.Text = string.Empty;
		mStatusTextOnBanner.ForceUpdate = false;
		SetStatusForBuyItem(false);

		UpdateItemDownloadInfo();
	}


	void DestroyDownloadUI()
	{
		if (mDownloadInfoUI != null)
		{
			Destroy(mDownloadInfoUI);
			mDownloadInfoUI = null;
		}
	}

	/// <summary>
	/// Refreshes the bar each frame. Online, the bundle key comes from the package manager's store
	/// download list; if the label was hidden, the load restarts when the cache reports no download
	/// running, and the widgets are shown again. Without a key, StartDownload registers the
	/// download again. Offline, only the no-internet title remains.
	/// </summary>
	void UpdateItemDownloadInfo()
	{
		if (mSelectedHeroData == null || mSelectedItemData == null)
		{
			return;
		}

		if (mDownloadInfoUI == null)
		{
			return;
		}

		if (Singleton<CacheManager>.Instance.OfflineMode == false)
		{
			string bundleKey = Main.Instance.PackageDataManager.GetStoreItemBundleKey(mSelectedItemData.ObjectID);

			if (string.IsNullOrEmpty(bundleKey) == false)
			{
				if (mDownloadInfoLabel.gameObject.activeSelf == false)
				{
					if (Singleton<CacheManager>.Instance.IsDownloading(bundleKey) == false)
					{
						Singleton<CacheManager>.Instance.LoadFileAsync(bundleKey, OnDownloadCompleted, true, true);
					}

					mDownloadSlider.gameObject.SetActive(true);
					mDownloadInfoLabel.gameObject.SetActive(true);
				}
				mDownloadInfoTitle.Text = LocaleManager.GetString("downloadingBundlesText");

				// Sizes use 1,000,000 bytes per unit. Example: 5,000,000 bytes in total and a
				// remaining-bytes call returning 2,000,000 give 3.0 of 5.0 and a slider value of
				// 0.6.
				int totalSizeInBytesToDownload = Singleton<CacheManager>.Instance.GetFileSizeFromServer(bundleKey);
				float totalSize = totalSizeInBytesToDownload / 1000000.0f;
				int remainingBytesToDownload = totalSizeInBytesToDownload - Singleton<CacheManager>.Instance.GetDownloadSizeRemainingBytesForUrls(new string[] { bundleKey });
				float curSize = remainingBytesToDownload / 1000000.0f;

				mDownloadSlider.sliderValue = curSize / totalSize;
				mDownloadInfoLabel.Text = string.Format(LocaleManager.GetString("download_size"), curSize, totalSize);
			}
			else
			{
				StartDownload();
			}
		}
		else
		{
			mDownloadSlider.gameObject.SetActive(false);
			mDownloadInfoLabel.gameObject.SetActive(false);
			mDownloadInfoTitle.Text = LocaleManager.GetString("popupnointernetconnectiontitle");
		}
	}

	/// <summary>
	/// Maps a finished path back to its item id and ignores unknown paths. The item is attached
	/// only when the store is the current world map screen and the finished item is the selected
	/// one. Otherwise the bar is removed, except when another item finished while the selected item
	/// is still downloading.
	/// </summary>
	void OnDownloadCompleted(string path)
	{
		string itemId = Main.Instance.PackageDataManager.RemoveStoreItemFromDownloadingList(path);

		if (string.IsNullOrEmpty(itemId))
		{
			return;
		}

		if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
		{
			FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

			if (worldMap.CurrentScreen == FrontEndWorldMap.eScreen.PlayerStore)
			{ 
				#region  selload

				if (mSelectedHeroData != null && mSelectedItemData != null)
				{
					if (mSelectedItemData.ObjectID == itemId)
					{
						DestroyDownloadUI();

						AttachItem(false);

						if (mSelectedHeroData.Model.IsWaitingForLoad)
						{
							mSelectedHeroData.Model.onItemLoaded += OnLoadingCompleted;
							ShowDownloadingPopUp(LocaleManager.GetString("loading"), LocaleManager.GetString("loading_text"));
						}
					}
					else
					{
						if (Main.Instance.PackageDataManager.IsDownloadingItem(mSelectedItemData.ObjectID) == false)
						{
							DestroyDownloadUI();
						}
					}
				}
				else
				{ 
					DestroyDownloadUI();
				}
				#endregion
			}
			else
			{
				DestroyDownloadUI();
			}
		}
		else
		{
			DestroyDownloadUI();
		}
	}

	/// <summary>
	/// Asset-loaded form of the callback: closes the popup and attaches the selected item, waiting
	/// for armour to load as above.
	/// </summary>
	void OnDownloadCompleted(object asset, string path)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();

		AttachItem(false);

		if (mSelectedHeroData.Model.IsWaitingForLoad)
		{
			mSelectedHeroData.Model.onItemLoaded += OnLoadingCompleted;
			ShowDownloadingPopUp(LocaleManager.GetString("loading"), LocaleManager.GetString("loading_text"));
		}
	}

	/// <summary>
	/// Zero-button popup whose text has "#" replaced with the localised item name.
	/// </summary>
	void ShowDownloadingPopUp(string title, string info)
	{
		PopUpBase popup = Main.Instance.PopUpUIManager.InitializePopUpZeroButton();
		popup.SetTitle(title);

		string text = info.Replace("#", LocaleManager.GetString(mSelectedItemData.Name));

		popup.SetUserText(text);
	}

	#endregion
	#region Model
	/// <summary>
	/// During an upgrade preview, hides a loaded upgrade object whose type equals the armour visual
	/// upgrade at the previewed level.
	/// </summary>
	void OnUpgradeObjectLoaded(GameObject obj, ModelUpgradeType type)
	{
		if (mItemState == ItemState.Upgrade && mSelectedItemData != null)
		{
			ItemVisual visualUpgrade = Singleton<HdItemDataManager>.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Armor);
			ItemVisualUpgrade upgradeData = visualUpgrade.GetUpgrade(mSelectedItemUpgradeLevel);
			if (upgradeData != null)
			{
				if (upgradeData.ModelType == type)
				{ 
					obj.SetActive(false);
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Closes the wait popup and unsubscribes, so each subscription made while waiting fires once.
	/// </summary>
	void OnLoadingCompleted()
	{
		Main.Instance.PopUpUIManager.DestroyTOS();

		mSelectedHeroData.Model.onItemLoaded -= OnLoadingCompleted;
	}


	/// <summary>
	/// Returns the grid object for an item id, or null when the item is not on the current page.
	/// </summary>
	GameObject GetItemFromButtonList(string itemId)
	{
		for (int i = 0; i < mAllItems.Count; i++)
		{
			if (mAllItems[i].ItemId == itemId)
			{
				return mAllItems[i].ItemObject;
			}
		}

		return null;
	}

	/// <summary>
	/// Toggles the max info on all three stat rows and on the max title.
	/// </summary>
	void SetStatusOfMaxInfo(bool status)
	{
		GameObject[] statsObjectList = new GameObject[]
		{
			mAttackStatsObject,
			mHealthStatsObject,
			mStaminaStatsObject,
		};

		for (int i = 0; i < statsObjectList.Length; i++)
		{
			PlayerStatsUI statUI = statsObjectList[i].GetComponent<PlayerStatsUI>();

			if (statUI != null)
			{
				statUI.SetStatusOfMaxInfo(status);
			}
		}

		mMaxTitle.gameObject.SetActive(status);
	}

	/// <summary>
	/// Highlights the stat row whose GameObject name matches and clears the highlight on the
	/// others.
	/// </summary>
	void SetHighlight(string gameObjectName)
	{
		GameObject[] statsObjectList = new GameObject[]
		{
			mAttackStatsObject,
			mHealthStatsObject,
			mStaminaStatsObject,
		};

		for (int i = 0; i < statsObjectList.Length; i++)
		{
			PlayerStatsUI statUI = statsObjectList[i].GetComponent<PlayerStatsUI>();

			if (statUI != null)
			{
				if (gameObjectName != statsObjectList[i].name)
				{
					statUI.SetHighlightState(false);
				}
				else
				{
					statUI.SetHighlightState(true);
				}
			}
		}
	}
}
