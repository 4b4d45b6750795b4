/*
 * Builds UI panels from prefabs loaded through Resources and pushes them onto the stack inherited
 * from BasicUIManager. Each Initialize method instantiates a prefab, parents it under the center
 * UI anchor, resets its local scale and position, appends it to mStack, increments mTopOfStack and
 * sets mIsUIActive. Every panel except the challenge screen is marked to survive scene loads. Some
 * methods then hand their parameter to a component on the new panel. The world map and hero screen
 * methods share mWorldMapPanelObject, and the store tracks whether it is open through
 * mIsStoreActive.
 */
using UnityEngine;


public class WorldMapUIManager : BasicUIManager {

	/// <summary>
	/// Holds the panel from the most recent call to InitializeWorldMapPanel or
	/// InitializeAllHeroStorePanel; each call overwrites it.
	/// </summary>
	private GameObject mWorldMapPanelObject = null;
	/// <summary>
	/// Set at the end of InitializeStorePanel and read on the next store open to decide whether
	/// DestroyTOS runs first; also exposed through IsStoreActive.
	/// </summary>
	private bool mIsStoreActive;

	public void InitializePackPanel(string packIAPId)
	{
		// SetVisibilityOfTOS runs before the new panel is added to mStack.
		SetVisibilityOfTOS(false);
		GameObject packpanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/SalesPackPanel")) as GameObject;
		GameObject.DontDestroyOnLoad(packpanel);

		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		// Parenting comes before the scale and position reset, because those are local values
		// relative to the new parent.
		Utils.SetParent(packpanel.transform, anchor.transform);

		// Resetting after parenting places the panel at the anchor's origin at unit scale,
		// whatever the anchor's own transform is.
		packpanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		packpanel.transform.localPosition = new Vector3 (0f, 0f, 0f);

		// The panel is appended to mStack and mTopOfStack advances by one, so the two counts stay
		// in step.
		mStack.Add (packpanel);
		mTopOfStack++;
		mIsUIActive = true;

		// The search includes children because the component may sit below the prefab root. If
		// none is found, the id is not passed on and the panel still stays pushed.
		SalesPackPanelUI salesPackPanelUI = packpanel.GetComponentInChildren<SalesPackPanelUI>();

		if (salesPackPanelUI != null) {
			salesPackPanelUI.IAPId= packIAPId;
		}


	}

	public void InitializeStorePanel(UIState rootScreen)
	{
		// If the flag is already set, DestroyTOS and SetVisibilityOfTOS(false) run before the new
		// store is created. The flag is then set again at the end of this method.
		if (mIsStoreActive) {
			DestroyTOS ();
			mIsStoreActive = false;
			SetVisibilityOfTOS (false);
		}
		GameObject storePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/StorePanel")) as GameObject;
		GameObject.DontDestroyOnLoad(storePanel);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(storePanel.transform, anchor.transform);
		
		storePanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		storePanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (storePanel);
		mTopOfStack++;
		mIsUIActive = true;

		StorePanelUI storePanelUI = storePanel.GetComponentInChildren<StorePanelUI>(); 
		
		if (storePanelUI != null ) 
		{
			storePanelUI.State = rootScreen;
		
		}
		// The flag is set only after the panel is pushed. Each open also writes ParentScreenName
		// as "main" and ReasonForStorePop as "store" on the player profile.
		mIsStoreActive = true;
		Main.Instance.playerProfile.ParentScreenName = "main";
		Main.Instance.playerProfile.ReasonForStorePop = "store";
	}

	public void InitializeFreeGoldPanel()
	{
		// Pushed with no parameters and no component setup.
		GameObject freeGoldPanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/FreeGoldPanel")) as GameObject;
		GameObject.DontDestroyOnLoad(freeGoldPanel);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(freeGoldPanel.transform, anchor.transform);
		
		freeGoldPanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		freeGoldPanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (freeGoldPanel);
		mTopOfStack++;
		mIsUIActive = true;
	}
	
	
	public void InitializeFrontEndMain()
	{
		// The same push sequence with the FrontEndMain prefab; the local named storePanel holds
		// the front-end panel.
		GameObject storePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/FrontEnd/FrontEndMain")) as GameObject;
		GameObject.DontDestroyOnLoad(storePanel);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(storePanel.transform, anchor.transform);
		
		storePanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		storePanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (storePanel);
		mTopOfStack++;
		mIsUIActive = true;
	}


	public void InitializeWorldMapPanel()
	{
		// Overwrites mWorldMapPanelObject. Any earlier panel stays in mStack but can no longer be
		// reached through WorldMapPanelObject.
		mWorldMapPanelObject = GameObject.Instantiate(Resources.Load("Core/Prefabs/WorldMapScene/WorldMapPanel")) as GameObject;
		GameObject.DontDestroyOnLoad(mWorldMapPanelObject);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(mWorldMapPanelObject.transform, anchor.transform);
		
		mWorldMapPanelObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		mWorldMapPanelObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (mWorldMapPanelObject);
		mTopOfStack++;
		mIsUIActive = true;
	}
	
	public void InitializeAllHeroStorePanel()
	{
		// Also writes mWorldMapPanelObject, so after this call WorldMapPanelObject returns the
		// hero screen rather than the world map panel.
		mWorldMapPanelObject = GameObject.Instantiate(Resources.Load("Core/Prefabs/WorldMapScene/HeroScreen")) as GameObject;
		GameObject.DontDestroyOnLoad(mWorldMapPanelObject);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(mWorldMapPanelObject.transform, anchor.transform);
		
		mWorldMapPanelObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		mWorldMapPanelObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (mWorldMapPanelObject);
		mTopOfStack++;
		mIsUIActive = true;
	}

	public void InitializeStoryMissionPanel(int laborIndex)
	{
		GameObject storyMissionPanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/WorldMapScene/StoryMissionScreen")) as GameObject;
		GameObject.DontDestroyOnLoad(storyMissionPanel);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(storyMissionPanel.transform, anchor.transform);
		
		storyMissionPanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		storyMissionPanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (storyMissionPanel);
		mTopOfStack++;
		mIsUIActive = true;

		// GetComponent looks only at the prefab root here, unlike the store and pack panels, which
		// search children.
		StoryMissionUI storyMissionPanelUI = storyMissionPanel.GetComponent<StoryMissionUI>(); 
		if (storyMissionPanelUI != null) 
		{
			storyMissionPanelUI.ShowingLabourIndex = laborIndex;
		}
	}

	public void InitializeSFHPanel(int laborIndex)
	{
		GameObject sfhPanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/WorldMapScene/SFHScreen")) as GameObject;
		GameObject.DontDestroyOnLoad(sfhPanel);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(sfhPanel.transform, anchor.transform);
		
		sfhPanel.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		sfhPanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (sfhPanel);
		mTopOfStack++;
		mIsUIActive = true;
		
		// This is a root-only lookup; when the component is missing, LaborIndex is left unset.
		SFHMissionScreenUI sfhPanelUI = sfhPanel.GetComponent<SFHMissionScreenUI>(); 
		if (sfhPanelUI != null) 
		{
			 sfhPanelUI.LaborIndex = laborIndex;
		}
	}




	/// <summary>
	/// mIsUIActive is set only after both selection components have been given the drag-and-drop
	/// setting.
	/// </summary>
	public void InitializeHeroSelectionPanel(bool enableDragAndDrop)
	{
		GameObject playerStorePanelObject = GameObject.Instantiate (Resources.Load ("Core/Prefabs/WorldMapScene/PlayerSelection")) as GameObject;
		GameObject.DontDestroyOnLoad(playerStorePanelObject);

		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(playerStorePanelObject.transform, anchor.transform);

		playerStorePanelObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		playerStorePanelObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
		
		mStack.Add (playerStorePanelObject);
		mTopOfStack++;

		// Both lookups are used without null checks, so the prefab must contain
		// PlayerSelectionPanelUI and SelectedPlayersPanelUI somewhere in its hierarchy.
		PlayerSelectionPanelUI playerSelectionPanelUI = playerStorePanelObject.GetComponentInChildren<PlayerSelectionPanelUI>(); 
		playerSelectionPanelUI.DragDrop = enableDragAndDrop;
		SelectedPlayersPanelUI selectedPlayersPanelUI = playerStorePanelObject.GetComponentInChildren<SelectedPlayersPanelUI>();
		selectedPlayersPanelUI.DragDrop = enableDragAndDrop;
		mIsUIActive = true;
	}
	
	/// <summary>
	/// Returns the PlayerStoreUI from the prefab root so the caller can configure it. The result is
	/// null if the root lacks that component.
	/// </summary>
	public PlayerStoreUI InitializeHeroStorePanel()
	{
		GameObject playerStorePanelObject = GameObject.Instantiate (Resources.Load ("Core/Prefabs/Store/PlayerItemStore")) as GameObject;
		GameObject.DontDestroyOnLoad(playerStorePanelObject);
		
		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(playerStorePanelObject.transform, anchor.transform);
		
		playerStorePanelObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		// A z of -10 puts this panel at a different depth from most others, which sit at zero.
		playerStorePanelObject.transform.localPosition = new Vector3 (0f, 0f, -10f);
		
		mStack.Add (playerStorePanelObject);
		mTopOfStack++;

		PlayerStoreUI playerStorePanelUI = playerStorePanelObject.GetComponent<PlayerStoreUI>(); 
		mIsUIActive = true;
		
		return playerStorePanelUI;		
	}

	public void InitializeChallengePanel()
	{
		// This instance is not marked DontDestroyOnLoad. The analytics event fires right after
		// instantiation, before parenting.
		GameObject playerStorePanelObject = GameObject.Instantiate (Resources.Load ("Core/Prefabs/PreResultScreen/PreResultChallengeScreen")) as GameObject; 
		AnalyticsEvents.EnteredChallenges();

		UIAnchor anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		Utils.SetParent(playerStorePanelObject.transform, anchor.transform);
		
		playerStorePanelObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		// A z of -12 puts it further along the z axis than the hero store's -10.
		playerStorePanelObject.transform.localPosition = new Vector3 (0f, 0f, -12f);
		
		mStack.Add (playerStorePanelObject);
		mTopOfStack++;
		mIsUIActive = true;
		// The component is used without a null check and is told it is not a result screen.
		PreResultChallengeScreen playerStorePanelUI = playerStorePanelObject.GetComponentInChildren<PreResultChallengeScreen>(); 
		playerStorePanelUI.IsResultScreen = false;
	}

	
	/// <summary>
	/// This is null until InitializeWorldMapPanel or InitializeAllHeroStorePanel has run.
	/// </summary>
	public GameObject WorldMapPanelObject
	{
		get {return mWorldMapPanelObject;}
	}

	/// <summary>
	/// The setter lets callers clear the flag, which decides whether the next InitializeStorePanel
	/// runs DestroyTOS first.
	/// </summary>
	public bool IsStoreActive
	{
		get {return mIsStoreActive;}
		set {mIsStoreActive = value;}
	}
}
