/*
 * Runs the front-end world map mode. The constructor finds the scene root and creates a UI manager
 * and a map controller. When assets finish loading, the mode picks which panels to open from the
 * previous game mode and the tutorial step. Each Load method initializes a panel through the UI
 * manager and then sets CurrentScreen, whose setter also records the old value as PreviousScreen;
 * most of them then move the camera onto the front-end path. Particle effects spawned on the menu
 * hero are kept in a list until DestroyStoreEffects removes them, and Destroy tears down the root,
 * players, UI stack and controller.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Game mode for the world map.  It encompases the MainMenuMainPanel and the WorldMapMainPanel.
/// </summary>
public class FrontEndWorldMap : GameMode
{
    private GameObject mRootObject = null;
    private WorldMapUIManager mWorldMapUIManager = null;

    private HdWorldMapController mWorldMapController = null;
	private eScreen mCurrentScreen;
	private eScreen mPreviousScreen;
	private PackageDownload_GUI mPackageDownloadUI = null;
    private List<GameObject> mStoreEffects;

    /// <summary>
    /// Determines which panel is visible in the main menu
    /// </summary>
    public enum eScreen : int
    {
        None = -1,
        Main,
        BattleSelect,
        HeroSelect,
        PlayerStore,
        Options,
        MultiPlayer,
        AllHeroStore,
        SwordForHireScreen,

        /// <summary>
        /// Count is an explicit value, not derived from the members above it.
        /// </summary>
        Count = 7
    };

    public FrontEndWorldMap()
        : base()
    {
        // GameObject.Find returns null when no object has this name, which is why Destroy
        // null-checks the root before destroying it.
        mRootObject = GameObject.Find("worldmapScene_Root");
        mWorldMapUIManager = new WorldMapUIManager();
        mWorldMapController = new HdWorldMapController();

        mMode = GameMode.eMode.WorldMap;
        mStoreEffects = new List<GameObject>();
		// Stays false until OnAllAssetsLoaded has opened the first panels.
		AllAssetLoaded = false;
    }

    public void LoadMainMenu()
    {
        mWorldMapUIManager.InitializeFrontEndMain();
		// CurrentScreen must be set before SetToFrontEndCamera, because that method reads
		// mCurrentScreen to decide whether touch look is allowed.
		CurrentScreen = eScreen.Main;
		SetToFrontEndCamera();
    }

    public void LoadWorldMapMenu()
    {
        mWorldMapUIManager.InitializeWorldMapPanel();
        // The controller is initialized with the panel object that InitializeWorldMapPanel has
        // just created, so these two calls must stay in this order.
        mWorldMapController.Init(mWorldMapUIManager.WorldMapPanelObject);
		CurrentScreen = eScreen.BattleSelect;
    }
    
    public void LoadHeroSelectionScreen(bool dragDrop)
    {
        mWorldMapUIManager.SetVisibilityOfTOS( false );
        mWorldMapUIManager.InitializeHeroSelectionPanel(dragDrop);
        CurrentScreen = eScreen.HeroSelect;
		SetToFrontEndCamera();
    }

    public void LoadAllHeroStoreScreen()
    {
        mWorldMapUIManager.SetVisibilityOfTOS( false );
        mWorldMapUIManager.InitializeAllHeroStorePanel();
        CurrentScreen = eScreen.AllHeroStore;
		SetToFrontEndCamera();
    }
    
    // MULTIPLAYER
    public void LoadMultiplayerPanel()
    {
    }

    public void SetToFrontEndCamera()
    {
        // Does nothing when no scene data is loaded, or when the scene has no front-end camera
        // object.
        if (Main.Instance.LoadedSceneData != null)
        {
            Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);
            if (Main.Instance.LoadedSceneData.FrontEndCameraObj != null)
            {
				float fov = Main.Instance.Settings.GetFloat("main_camera_pan_fOV").Value;
                Main.Instance.CameraController.StartCameraPathFreeLookBehaviour(Main.Instance.LoadedSceneData.FrontEndCameraObj, fov, false);

                // The `as` cast yields null when a different camera behaviour is active, and the
                // touch setting is then skipped.
                CameraPathFreeLookBehaviour pathFreeLookBehaviour = Main.Instance.CameraController.Behaviour as CameraPathFreeLookBehaviour;
                if (pathFreeLookBehaviour != null)
                {
                    // Touch-driven free look is enabled only on the Main screen. Every other
                    // screen locks the camera path.
                    pathFreeLookBehaviour.CanUseTouch = mCurrentScreen == eScreen.Main;
                }
            }
        }
    }

    public void StopAnimatedCamera()
    {
        // Stops whichever camera behaviour is running. GotoStorePanel calls this before the store
        // panel opens.
        if (Main.Instance.CameraController.Behaviour != null)
        {
            Main.Instance.CameraController.Behaviour.Stop();
        }
    }

    ~FrontEndWorldMap()
    {
    }

    public override void OnAllAssetsLoaded()
    {
        Singleton<SoundManager>.Instance.PlayMenuBGM(1.5f, true);
		// On a return from a fight, the store or player stats (but not from a multiplayer event),
		// the main menu is loaded first and the world map is opened over it. Coming from the store
		// additionally opens hero selection in drag-drop mode. Every other path shows only the
		// main menu, clears the multiplayer flag, and opens the world map only when the active
		// tutorial step targets WorldMap.
		if ( ( Main.Instance.PreviousGameMode == eMode.FightScene || 
			   Main.Instance.PreviousGameMode == eMode.Store ||
			   Main.Instance.PreviousGameMode == eMode.PlayerStats ) &&
			 !Main.Instance.IsLastMapAMultiplayerEvent )
		{
	        LoadMainMenu();
	        mWorldMapUIManager.SetVisibilityOfTOS( false );
		    LoadWorldMapMenu();
        		
			if ( Main.Instance.PreviousGameMode == eMode.Store )
			{
				LoadHeroSelectionScreen (true);
			}
		}
		else
		{
			LoadMainMenu();

			Main.Instance.IsLastMapAMultiplayerEvent = false;
			if ( Singleton<TutorialManager>.Instance.IsEnabled && 
				 Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.GameMode == eMode.WorldMap )
			{
                mWorldMapUIManager.SetVisibilityOfTOS( false );
                LoadWorldMapMenu();
			}
		}
		
        // Set only after the first panels exist.
        AllAssetLoaded = true;

        PlayerInfoData[] list = Main.Instance.playerProfile.PlayerManager.AllPlayers;

        // Every loaded player model whose hero id is "hero_hercules" gets TryCreateNimionLionHead
        // called on it.
        for (int i = 0; i < list.Length; ++i)
        {
            if (list[i].Model.IsLoaded)
            {
                if (list[i].HeroData.ObjectId == "hero_hercules")
                {
                    list[i].Model.TryCreateNimionLionHead();
                }
            }
        }
    }
	
    public override void Update(float deltaTime)
    {
        // deltaTime is not used; the controller is updated without it.
        mWorldMapController.Update();
    }

	public PlayerStoreUI GotoStorePanel()
    {
        mWorldMapUIManager.SetVisibilityOfTOS( false );
        PlayerStoreUI script = mWorldMapUIManager.InitializeHeroStorePanel();
		// The camera is stopped before CurrentScreen changes to PlayerStore.
		StopAnimatedCamera();
		CurrentScreen = eScreen.PlayerStore;

        return script;
    }

    public override void Destroy()
    {
        if (mRootObject != null)
        {
            GameObject.Destroy(mRootObject);
            mRootObject = null;
        }

        Main.Instance.playerProfile.PlayerManager.SetVisibilityOfPlayers(false);

        mWorldMapUIManager.DestroyStack();
        // The manager reference is cleared after its stack is destroyed, while the controller
        // reference is kept after its Destroy call.
        mWorldMapUIManager = null;
        mWorldMapController.Destroy();
    }

    public void DestroyStoreEffects()
    {
        // Entries are null-checked because a tracked effect may already have been destroyed
        // elsewhere.
        foreach (GameObject effect in mStoreEffects)
        {
            if (effect != null)
            {
                GameObject.Destroy(effect);
            }
        }

        mStoreEffects.Clear();
    }

    public void ShowUIEffects(string type, string effect)
    {
        GameObject parent = null;
        GameObject gameObject = null;
        // Effects attach to the model of the player currently selected in the menu.
        ModelSpawner spawner = Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu.Model;

        // Only "SpawnSpark" anchors on the ParrySpawner child. "GroundDust" and any other type use
        // WeaponTrailEdge.
        if (type == "SpawnSpark")
        {
            parent = spawner.ModelInstance.findChildRecursively("ParrySpawner");
        }
        else if (type == "GroundDust")
        {
            parent = spawner.ModelInstance.findChildRecursively("WeaponTrailEdge");
        }
        else
        {
            parent = spawner.ModelInstance.findChildRecursively("WeaponTrailEdge");
        }

        // A null or empty effect name falls back to "hydra_dust".
        if ( string.IsNullOrEmpty(effect) )
        {
            effect = "hydra_dust";
        }

        gameObject = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect, parent.transform.position, Vector3.zero, Quaternion.identity);
        // The layer is set recursively so that child emitters end up on the same layer as the
        // root.
        UnityUtils.setLayerRecursively(gameObject, 14, false);

        // Tracked so that DestroyStoreEffects can remove it later.
        mStoreEffects.Add(gameObject);
    }

    /// <summary>
    /// Gets the world map UI panel
    /// </summary>
    public HdWorldMapController WorldMapController
    {
        get
        {
            return mWorldMapController;
        }
    }

    /// <summary>
    /// Gets a reference to the world panel UI manager
    /// </summary>
    public WorldMapUIManager WorldMapUIManager
    {
        get
        {
            return mWorldMapUIManager;
        }
    }

    /// <summary>
    /// Gets a reference to the currently display screen
    /// </summary>
    public eScreen CurrentScreen
    {
        get
        {
            return mCurrentScreen;
        }
        set
        {
		    // The previous value is recorded even when the new value is the same. For example,
		    // setting Main twice makes PreviousScreen Main.
		    mPreviousScreen = mCurrentScreen;
            mCurrentScreen = value;
        }
    }

    public eScreen PreviousScreen
    {
        get
        {
            return mPreviousScreen;
        }
    }
}
