/*
 * Boots the game as a persistent singleton, owns the game's managers, ticks them every frame and
 * switches game modes as scenes load. Awake sets up the native plugins, the cloud-save sign-in,
 * the streaming-file copies, the screen size and the UI anchors. Start creates the profiles and
 * managers. Update then ticks each subsystem, finishes scene loads once SceneLoader and
 * BundleManager are both idle, and routes the hardware back key through a chain of named buttons
 * and the backStack. Scene changes go from LoadScene or CreateGameMode, through AssetValidator, to
 * InternalLoadScene or InternalCreateGameMode, and a counted loading screen stays up until
 * mWaitForBundleManager resolves. The cloud-save half reconciles the local save file with a cloud
 * copy by comparing "LV: n, XP: m" descriptors, answers native alerts that call back by method
 * name, and shares its progress with Bootup_Root through static flags such as _allowLocalSave and
 * _pauseForGoogleSignIn.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using System.IO;
using UnityEngine;
using Zenmetor.Plugins.AAds;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AStats;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Plugins.ACustomerSupport;
using Ionic.Zlib;
using Zenmetor.Plugins.ALogging;

/// <summary>
/// Only one instance lives at a time. Awake keeps the first in sInstance, destroys any later copy
/// and marks the survivor DontDestroyOnLoad, so everything reached through Main.Instance persists
/// across scene loads.
/// </summary>
public class Main : MonoBehaviour
{
	/// <summary>
	/// Missions counted by IncrementMissionCompletedCount before the rating prompt opens. With 5,
	/// the fifth counted mission triggers the prompt, and ShowRateMePrompt resets the count to
	/// zero.
	/// </summary>
	private const uint MAX_MISSIONS_BEFORE_PROMPT = 5;
	/// <summary>
	/// Cleared while CacheBundleFile runs and set again when it ends, whether or not a copy took
	/// place.
	/// </summary>
	public bool bundlesCached = true;
	/// <summary>
	/// Seconds that WaitingForGpgsInitTimeout waits before it gives up on m_waitingForGpgsInit.
	/// </summary>
	private const float WAITING_FOR_GPGS_INIT_TIMEOUT_INTERVAL = 5.0f;
	/// <summary>
	/// Full path of the local profile save, built in InitializePlugins from OutputFile.getAppRoot()
	/// and PlayerClientProfile.FileName. The cloud handlers read and overwrite this one file.
	/// </summary>
	private string _saveFile = string.Empty;
	/// <summary>
	/// Missions counted since the last rating prompt; it grows only when the store supports review
	/// requests.
	/// </summary>
	private uint missionAccomplishedCount = 0;
	private string _googlePlusLogoFileName = "UI/Android/GPGS/Art/Button_GooglePlusGameServices_SignIn.png";
	/// <summary>
	/// Raised when GPGS setup starts and lowered by sign-in success, login failure, disconnection
	/// or the timeout coroutine.
	/// </summary>
	private bool m_waitingForGpgsInit = false;
	/// <summary>
	/// Back-key targets. Update pops an entry only when its name is on top and a GameObject of that
	/// name still exists in the scene.
	/// </summary>
	public Stack<UIImageButton> backStack = new Stack<UIImageButton>();
	public static GameObject _leaderboardsButton;
	public static GameObject _achievementsButton;
	public static GameObject _gameCenterButton;
	public static GameObject _googlePlusButton;
	public static GameObject _playerButton;
	public static GameObject _iCloudButton;
	public static GameObject _giftingButton;

	/// <summary>
	/// Scene that PopScene loads when the stack is too short; Start compares the active scene
	/// against it to decide whether a Bootup_Root must be created.
	/// </summary>
	private readonly string kBootupScene = "Fe_Bootup";
	/// <summary>
	/// Maps lowercased product ids to price strings. When it holds any entry, SetIAPPrices takes
	/// prices from it instead of from the IAP item.
	/// </summary>
	public static Dictionary<string, string> mProductAndroid = new Dictionary<string, string>();

	// ---- Autosave/Cloud Save Conflict Resolution Fields ----
	public static bool _allowLocalSave = true;
	/// <summary>
	/// Set only when the user accepts a cloud restore. While it is true, writeSaveFile leaves
	/// _allowLocalSave false, so no local save runs before the relaunch.
	/// </summary>
	public static bool _needGameReset = false;
	/// <summary>
	/// Raw bytes from the last cloud load; onGameResetPopup and OnCloudLoadGameResetPopup write
	/// them to _saveFile when the user accepts.
	/// </summary>
	private static byte[] _cloudSave = null;
	/// <summary>
	/// True from the start of GPGS setup until a cloud or sign-in callback settles the outcome.
	/// </summary>
	public static bool _pauseForGoogleSignIn = false;
	public static bool _needToUpdateAndroidId = true;
	/// <summary>
	/// Cleared by AndroidWriteCloudDataToLocal once cloud data has been handled during loading.
	/// </summary>
	public static bool m_waitingForConflictResolution = false;
	public static bool _conflict = false;
	/// <summary>
	/// Reset to "Loading..." when GPGS disconnects.
	/// </summary>
	public static string _playerName = string.Empty;
	public static bool _loaded = false;
	public static bool homeScreenLoaded = false;
	/// <summary>
	/// Ratio of the device screen height to 640, set in SetScreenSize. For example, 1080 / 640 =
	/// 1.6875. Some device models get it forced to 1 or 2.
	/// </summary>
	public static float _qualityFactor = 1.0f;
	/// <summary>
	/// Cloud descriptor in the "LV: n, XP: m" form. It labels the cloud button in the conflict
	/// popup and is parsed by IsLocalSaveLowerThanCloud.
	/// </summary>
	private static string _cloudText = string.Empty;
	/// <summary>
	/// Local descriptor built in onCloudConflict from the current level and XP, in the same form as
	/// _cloudText.
	/// </summary>
	private static string _localText = string.Empty;
	// ----------------------------------------------------

	public static bool DownloadedFromCloud = false;
	public static int NumberOfLabours = 0;
	/// <summary>
	/// Pending customer-support notification count, seeded in InitializePlugins and refreshed by
	/// OnCustomerSupportNotificationReceived.
	/// </summary>
	public static int numberOfNotifs = 0;

	PreLoadedSoundData mPreLoadedSoundData;
	PopUpTwoButton mNetworkPopup;
	GameObject mHudGameObject;
	GameObject mNGuiCamera;
	GameObject mMainCameraObj;
	CameraController mCameraController;
	Settings mSettings;
	float mDeltaTime;
	/// <summary>
	/// Rolling average of unscaled frame times, sized in Start to 50 samples, or 200 in the editor.
	/// The debug overlay derives its averaged fps and ms from it.
	/// </summary>
	AverageValue mFrameDeltaTime;
	SettingsBool mSettingRenderFps;
	SettingsBool mSettingRenderMemory;
	SettingsBool mSettingRenderDebugInfo;
	SettingsBool mSettingRenderServer;		// Server debug render

	/// <summary>
	/// Created in Start and filled by PostConfigLoad; most game systems reach it through
	/// playerProfile.
	/// </summary>
	PlayerClientProfile mPlayerClientProfile = null;
	PlayerServerProfile mPlayerServerProfile = null;

	/// <summary>
	/// Created by the first OnSettingsLoaded call; OnPluginsInitialised and LoadXmlData use it
	/// afterwards.
	/// </summary>
	HdLocalizationManager mLocalizationManager = null;
	FontManager mFontManager;
	HdShaderManager mShaderManager;

	LoadingScreen mLoadingScreen = null;
	/// <summary>
	/// Nesting count of ShowLoadingScreen requests. The loading screen stays visible while this is
	/// above zero or a full scene load runs.
	/// </summary>
	private int mShowLoadingScreen;


	static Main sInstance = null;
	/// <summary>
	/// Virtual resolution chosen by SetScreenSize and handed to HdNGui.Init in Awake.
	/// </summary>
	static int _screenWidth = 0;
	static int _screenHeight = 0;

	/// <summary>
	/// UIAnchor children keyed by side. Dictionary.Add throws if two children share a side.
	/// </summary>
	Dictionary<UIAnchor.Side, UIAnchor> mAnchorDict;

	/// <summary>
	/// When true, the next Update in which BundleManager is idle runs OnAllAssetsLoaded and, if a
	/// game mode exists, completes it and lowers the loading-screen count. Start, InitManagers,
	/// LoadXmlData and InternalCreateGameMode set it.
	/// </summary>
	bool mWaitForBundleManager;

	SceneLoader mSceneLoader;

	/// <summary>
	/// Names of the loaded scenes, oldest first. InternalLoadScene resets it, PushScene grows it
	/// and PopScene shrinks it.
	/// </summary>
	List<string> mSceneStack;

	/// <summary>
	/// Scene whose game mode is created when the current load ends.
	/// </summary>
	string mLoadingSceneName;

	/// <summary>
	/// Fight level scene that InternalLoadScene loads alongside the requested scene; it is empty
	/// when there is none.
	/// </summary>
	string mLevelSceneName;

	/// <summary>
	/// Set by InternalLoadScene and cleared in Update when a full load finishes. Only full loads
	/// create LoadedSceneData; pushes use mIsPushingScene instead.
	/// </summary>
	bool mIsLoadingScene;

	/// <summary>
	/// Set by PushScene and cleared in Update once the added scene has finished loading.
	/// </summary>
	bool mIsPushingScene;

	/// <summary>
	/// Kind of the game mode last destroyed by DestroyGameMode.
	/// </summary>
	GameMode.eMode mPrevGameMode = GameMode.eMode.Invalid;

	GameMode mGameMode;

	LoadedSceneData mLoadedSceneData;

	/// <summary>
	/// Cleared by CheckForCutSceneAndStartCombat before a fight is built.
	/// </summary>
	bool mIsLastMapAMultiplayerEvent;

	PackageDataManager mPackageDataManager;

	CutSceneDataManager mCutSceneDataManager;

	CutSceneUIManager mCutSceneUIManager;

	GamePlayUIManager mGamePlayUIManager;

	PopUpUIManager mPopUpUIManager;

	PreResultScreenUIManager mPreResultScreenUIManager;

	MainUITopBar mMainUITopBar;

	HdNotificationManager mNotificationManager;

	/// <summary>
	/// Ad placements queued by AddFrontEndPlacement. UpdateGame shows and clears them once the
	/// world map's assets have loaded.
	/// </summary>
	List<string> mFrontEndPlacements;

	/// <summary>
	/// Set true in Awake; otherwise changed only through IsVersionUptoDate.
	/// </summary>
	bool mIsVersionUptoDate;

	public static bool Exists
	{
		get
		{
			// True once Awake has accepted an instance, so callers can test this before touching
			// Instance.
			return sInstance != null;
		}
	}

	public static Main Instance
	{
		get
		{
			return sInstance;
		}
	}

	public Settings Settings
	{
		get
		{
			return mSettings;
		}
	}

	public GameMode CurrentGameMode
	{
		get
		{
			return mGameMode;
		}
	}

	public GameMode.eMode PreviousGameMode
	{
		get
		{
			return mPrevGameMode;
		}
	}

	public PlayerClientProfile playerProfile
	{
		get
		{
			return mPlayerClientProfile;
		}
	}

	public PlayerServerProfile playerServerProfile
	{
		get
		{
			return mPlayerServerProfile;
		}
	}

	public HdLocalizationManager LocalizationManager
	{
		get
		{
			return mLocalizationManager;
		}
	}

	public HdShaderManager ShaderManager
	{
		get
		{
			return mShaderManager;
		}
	}

	public string LoadingSceneName
	{
		get
		{
			return mLoadingSceneName;
		}
	}

	public string LevelSceneName
	{
		get
		{
			return mLevelSceneName;
		}
	}

	public LoadedSceneData LoadedSceneData
	{
		get
		{
			return mLoadedSceneData;
		}
	}

	public GamePlayUIManager GamePlayUIManager
	{
		get
		{
			return mGamePlayUIManager;
		}
	}

	public PopUpUIManager PopUpUIManager
	{
		get
		{
			return mPopUpUIManager;
		}
	}

	public PackageDataManager PackageDataManager
	{
		get
		{
			return mPackageDataManager;
		}
	}

	public PreResultScreenUIManager PreResultScreenUIManager
	{
		get
		{
			return mPreResultScreenUIManager;
		}
	}

	public BuildInfoPanel BuildInfoPanel
	{
		get
		{
			// Always returns null.
			return null;
		}
	}

	public bool IsVersionUptoDate
	{
		get
		{
			return mIsVersionUptoDate;
		}
		set
		{
			mIsVersionUptoDate = value;
		}
	}

	public bool IsLastMapAMultiplayerEvent
	{
		get
		{
			return mIsLastMapAMultiplayerEvent;
		}
		set
		{
			mIsLastMapAMultiplayerEvent = value;
		}
	}

	public MainUITopBar UITopBar
	{
		get
		{
			return mMainUITopBar;
		}
	}

	public CutSceneDataManager CutSceneDataManager
	{
		get
		{
			return mCutSceneDataManager;
		}
	}

	public CutSceneUIManager CutSceneUI
	{
		get
		{
			return mCutSceneUIManager;
		}
	}

	public PreLoadedSoundData PreLoadedSounds
	{
		get
		{
			return mPreLoadedSoundData;
		}
	}

	public GameObject NGuiCamera
	{
		get
		{
			return mNGuiCamera;
		}
	}

	public CameraController CameraController
	{
		get
		{
			// Looked up lazily because the camera is created on demand; GetMainCamera instantiates
			// it on first use.
			if (mCameraController == null)
			{
				mCameraController = GetMainCamera().GetComponent<CameraController>();
			}
			return mCameraController;
		}
	}

	public HdNotificationManager NotificationManager
	{
		get
		{
			return mNotificationManager;
		}
	}

	public LoadingScreen LoadingScreen
	{
		get
		{
			return mLoadingScreen;
		}
	}

	private void Awake()
	{    
		HdDebug.Log("DDD: Main.Awake -> " + _loaded);		// DEBUG

		// A second Main is destroyed immediately, before it registers anything, so sInstance and
		// the plugin event subscriptions stay single.
		if (sInstance != null)
		{
			HdDebug.Log("DDD: Main.Awake -> sInstance != null -> " + _loaded);
			DestroyImmediate(gameObject);
			return;
		}

		sInstance = this;
		DontDestroyOnLoad(this);

		Instance.ReportMemory(" Main Awake Start ");

		// Keeps the screen awake for the whole session.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		try
		{
			// If signal handlers cannot be installed on the device, the failure is only logged and
			// startup continues.
			Mono.Runtime.InstallSignalHandlers();
		}
		catch(Exception e)
		{
			UnityEngine.Debug.Log("Mono.Runtime.InstallSignalHandlers(); did not work on this device because of " + e);
		}
		// Must come before the cloud-save coroutine, because InitializePlugins sets
		// m_useGooglePlayGameServices and _saveFile, which that coroutine and CheckForSaveFile
		// read.
		InitializePlugins();					// NOTE - ALL PLUGINS SHOULD BE INITIALIZED HERE.
		ServerTime.Init(true);

		// ---- CLOUD SAVE - CHECKING AND LOADING CLOUD SAVES ----

		StartCoroutine(AndroidSetupCloudSaveDataBeforeLoad());		// Initializes GPGS if applicable for the target build.

		// Runs synchronously. The single-file copies wait in a loop until each download is done,
		// so Awake does not continue until the JSON files are written.
		StartCopyStreamingFiles();		// Attempts to copy files from StreamingAssetPath to PersistentDataPath

		// -------------------------------------------------------
	
		DebugInitialize();
			
		Application.targetFrameRate = 60;

		// Must run before HdNGui.Init, which receives the _screenWidth and _screenHeight that
		// SetScreenSize computes.
		SetScreenSize();

		int nguiScreenWidth = _screenWidth;
		int nguiScreenHeight = _screenHeight;

		HdDebug.Log("DDD: Device = " + SystemInfo.deviceModel);
		HdDebug.Log("DDD: Device = " + SystemInfo.graphicsDeviceName);
		HdDebug.Log("DDD: Device Screen = " + AJavaTools.DeviceInfo.GetScreenWidth() + " x " + AJavaTools.DeviceInfo.GetScreenHeight());
		HdDebug.Log("DDD: Set to Screen = " + nguiScreenWidth + " x " + nguiScreenHeight);
		
		mIsVersionUptoDate = true;
		mFrontEndPlacements = new List<string>();
			
		Singleton<HdServer>.Instance.SetDispatcherObject(gameObject);

		Singleton<HdNGui>.Instance.Init(nguiScreenWidth, nguiScreenHeight);
		mAnchorDict = new Dictionary<UIAnchor.Side, UIAnchor>();
		UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>();
		if (anchors != null)
		{
			// Each anchor is scaled by the NGUI scale factor and indexed by its side. The loading
			// screen and the HUD look up their parents here, so this runs before either is
			// created.
			foreach (UIAnchor anchor in anchors)
			{
				anchor.transform.localScale = new Vector3(Singleton<HdNGui>.Instance.ScaleFactor, Singleton<HdNGui>.Instance.ScaleFactor, Singleton<HdNGui>.Instance.ScaleFactor);
				mAnchorDict.Add(anchor.side, anchor);
			}
		}

		// The loading screen hangs under the Bottom anchor and starts hidden; UpdateLoadingScreen
		// shows it on demand.
		if (mLoadingScreen == null)
		{
			mLoadingScreen = new LoadingScreen();
			mLoadingScreen.SetParent(GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);
			mLoadingScreen.Mode = LoadingScreen.DisplayMode.Simple;
			mLoadingScreen.Visible = false;
		}

		mSettings = new Settings();
		
		Instance.ReportMemory(" Main Awake End ");
			
		HdDebug.Log("DDD: Main.Awake -> Finished -> " + _loaded);		// DEBUG
	}

	private void Start()
	{
		HdDebug.Log("DDD: Main.Start -> " + _loaded);		// DEBUG

		// Guards against running setup on a duplicate Main that Awake rejected.
		if (sInstance != this)
		{
			return;
		}

		Instance.ReportMemory(" Main Start Start ");

		Singleton<DebugRenderer>.Instance.Init();
		Singleton<DebugMenu>.Instance.Init();
		DebugInitializeConsole();

		mPlayerClientProfile = new PlayerClientProfile();
		mPlayerServerProfile = new PlayerServerProfile();

		// Creates the data and UI managers that Update ticks each frame, so these must exist
		// before the first Update.
		InitManagers();

		mFrameDeltaTime = new AverageValue();
		int fdtSampleCount = 50;
		if (Application.isEditor)
		{
			// More samples in Editor since vsync is disabled and the frame rate is spiky
			fdtSampleCount = 200;
		}
		mFrameDeltaTime.Init(fdtSampleCount);

		mNGuiCamera = GameObject.Find("NguiCamera");

		BundleManager.Instance.SetSystemUpdateFinished();

		// Makes the first frame with an idle BundleManager run OnAllAssetsLoaded.
		mWaitForBundleManager = true;

		mSceneStack = new List<string>();

		mSceneLoader = new SceneLoader();

		// When play starts from a scene other than the bootup scene, a Bootup_Root is created so
		// the bootup sequence still runs.
		if (Application.loadedLevelName != kBootupScene)
		{
			GameObject bootupRoot = new GameObject("Bootup_Root");
			bootupRoot.AddComponent<Bootup_Root>();
		}
		Instance.ReportMemory(" Main Start End ");	

		HdDebug.Log("DDD: Main.Start -> Finished -> " + _loaded);		// DEBUG
	}

	private void Update()
	{
		// Subsystems are ticked in a fixed order: data, cache, notifications, energy, UI, scene
		// data, services, plugins, audio and profile, then the game mode through UpdateGame.
		mDeltaTime = Time.deltaTime;
		ReportMemory(true);

		// Dividing by timeScale gives the unscaled frame time; for example, 0.008 s at timeScale
		// 0.5 becomes 0.016 s. While the game is paused at timeScale 0 the sample is skipped, so
		// there is no division by zero.
		if (Time.timeScale != 0.0f)
		{
			mFrameDeltaTime.AddValue(mDeltaTime / Time.timeScale);
		}

		Singleton<InternetReachability>.Instance.Update();

		UISysFontLabel.UpdateInstances();

		Singleton<DebugRenderer>.Instance.FrameStart();

		mPackageDataManager.Update(mDeltaTime);
		Singleton<CacheManager>.Instance.Update(mDeltaTime);
		mNotificationManager.Update(mDeltaTime);
		Singleton<HdEnergyManager>.Instance.Update();

		Singleton<HdNGui>.Instance.Update();

		if (mLoadedSceneData != null)
		{
			mLoadedSceneData.Update(mDeltaTime);
		}

		Singleton<HdGameCenter>.Instance.Update(mDeltaTime);

		// The server and, further down, the asset validator also receive unscaled time, and
		// neither is ticked while timeScale is 0.
		if (Time.timeScale != 0.0f)
		{
			Singleton<HdServer>.Instance.Update(mDeltaTime / Time.timeScale);
		}
		Singleton<PluginManager>.Instance.Update(mDeltaTime);
		Singleton<AudioManager>.Instance.Update(mDeltaTime);

		mPlayerClientProfile.Update(mDeltaTime);

		Singleton<HdInGameNotification>.Instance.Update();
		Singleton<MessageStack>.Instance.Update();

		Singleton<AssetCacheManager>.Instance.Update(mDeltaTime);

		UpdateGame();

		DebugRenderer ren = Singleton<DebugRenderer>.Instance;
		DebugMenu debugMenu = Singleton<DebugMenu>.Instance;

		// Input Handling

		// Mouse or First Touch
		bool leftClick = Input.GetMouseButtonDown(0);
		bool rightClick = Input.GetMouseButtonDown(1);

		// Call Down for Input events even on iPhone
		bool inputDown = leftClick;
		Vector2 screenPosition = Input.mousePosition;
	
		// Touch ovverides these mouse flags
		if (leftClick || rightClick)
		{
			int touchCount = Input.touchCount;
			if (touchCount > 1)
			{
				inputDown = false;
				Touch lastTouch = Input.touches[touchCount - 1];
				screenPosition = lastTouch.position;
			}
		}

		ren.ConvertInputToScreenCoords(ref screenPosition);
		if (inputDown)
		{
			debugMenu.UpdateInput(screenPosition, true);
		}

		if (Time.timeScale != 0.0f)
		{
			Singleton<AssetValidator>.Instance.Update(mDeltaTime / Time.timeScale);
		}
		UpdateLoadingScreen();

		// A load counts as finished only when the SceneLoader is finished and BundleManager is
		// idle. Then a full load creates LoadedSceneData for the level scene, and both full loads
		// and pushes hand the loading scene to CheckTutorialAndCreateGameMode.
		if (mSceneLoader != null)
		{
			mSceneLoader.Update(mDeltaTime);

			if (mIsPushingScene || mIsLoadingScene)
			{
				if (mSceneLoader.IsFinished() && !(BundleManager.Instance.IsBusy()))
				{
					mSceneLoader.SetIdle();
					if (mIsLoadingScene)
					{
						if (mLoadedSceneData == null && !string.IsNullOrEmpty(mLevelSceneName))
						{
							// Created only when no scene data exists yet and a level scene was
							// chosen, so a level that was kept is not rebuilt.
							mLoadedSceneData = new LoadedSceneData(mLevelSceneName);
						}
						mIsLoadingScene = false;
					}
					// Both pushes and full loads end here, so the tutorial can hold back the game
					// mode.
					CheckTutorialAndCreateGameMode(mLoadingSceneName);
					mIsPushingScene = false;
				}
			}
		}

		// Runs once per request after startup, config loads or game-mode creation, as soon as
		// BundleManager is idle. The game mode is told, resources are cleared and the
		// loading-screen count drops by one.
		if (mWaitForBundleManager && !(BundleManager.Instance.IsBusy()))
		{
			OnAllAssetsLoaded();
			if (mGameMode != null)
			{
				mGameMode.OnAllAssetsLoaded();
				Singleton<ResourceManager>.Instance.ClearAll();
				ShowLoadingScreen(false);
			}
			// Cleared so this block runs only once per request.
			mWaitForBundleManager = false;
		}

		Singleton<SoundManager>.Instance.BGMUpdate();

		DebugRender();
		Singleton<DebugRenderer>.Instance.FrameEnd();
		
		// Android Back Button, press it once to prompt an exit message
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// The ad plugin receives the back key before the game acts on it.
			AAds.ChartBoost.BackKeyReceived();			// Sends back key event to Chartboost.

			// Tutorial Screen for close -- do not remove this code
			if (GameObject.Find("ML1_01_WnS_Me_Tutorial") || GameObject.Find("TutorialHandIcon(Clone)") || GameObject.Find("TutorialHint") || GameObject.Find("TutorialHintOkButton(Clone)"))
			{
				// prevTime keeps the current time scale so onPressCancel can restore it if the
				// exit prompt is declined.
				prevTime = Time.timeScale;

				// Time is frozen under the exit prompt unless the tutorial victory animation is
				// playing.
				if(CombatController.Instance != null && !CombatController.Instance.IsTutorialVictoryAnimationInProgress())
				{
					Time.timeScale = 0.0f;
				}

				// The native prompt answers by calling onPressCancel on this GameObject by name,
				// so that method's name must not change.
				AJavaTools.UI.ShowExitPrompt (this.gameObject.name, "onPressCancel");
			}
			else if (GameObject.Find ("OptionButton"))
			{
				// Empty object and method names mean no callback comes back from this prompt.
				AJavaTools.UI.ShowExitPrompt (string.Empty, string.Empty);
			}
			else if (backStack.Count > 0)
			{
				// Sequence completed. Following is the back logic for not using a stack to remember.
				if (GameObject.Find("No"))	// Only one No popup at max, so link the no button here instead of useing a stack.
				{
					HdDebug.Log("---- No Button pressed" );
					GameObject gameObject = GameObject.Find("No");
					UIImageButton androidClick = gameObject.GetComponent<UIImageButton>();
					// The popup component is searched for among Main's own children, not on the
					// button found by name.
					PopUpTwoButton p2b = base.gameObject.GetComponentInChildren<PopUpTwoButton>();
					if(p2b != null)
						p2b.ProcessButtons(androidClick, "No");
				}
				else if (GameObject.Find("Yes"))	// Only one Yes popup at max, so link the Yes button here instead of useing a stack.
				{
					HdDebug.Log("---- Yes Button pressed" );
					GameObject gameObject = GameObject.Find("Yes");
					UIImageButton androidClick = gameObject.GetComponent<UIImageButton>();
					PopUpTwoButton p2b = base.gameObject.GetComponentInChildren<PopUpTwoButton>();
					if(p2b != null)
						p2b.ProcessButtons(androidClick, "Yes");
				}
				else if (GameObject.Find("SkipButton"))		// Skip Button for Cut Scenes
				{
					HdDebug.Log("---- Skip Button pressed" );
					// Skip is handled only when a NextButton is also present, which marks a cut
					// scene as playing.
					if ( GameObject.Find("NextButton") )		// Ensure that it is a cut scene playing and not somewhere else.
					{
						GameObject gameObject = GameObject.Find("SkipButton");
						UIImageButton button = gameObject.GetComponent<UIImageButton>();
						CutSceneUI cscUI = base.gameObject.GetComponentInChildren<CutSceneUI>();
						if (cscUI != null)
							cscUI.ProcessAndroidButton(button, "Skip_Cut_Scenes");
					}
				}
				else if (GameObject.Find("Close"))		// Close Button for Pre-Result Screen. If either of 2 popups are active, close button will be presented instead - only present on a pre result screen.
				{
					HdDebug.Log("---- Close pressed" );
					GameObject gameObject = GameObject.Find("Close");
					UIImageButton androidClick = gameObject.GetComponent<UIImageButton>();
					PreResultChallengeScreen ui = base.gameObject.GetComponentInChildren<PreResultChallengeScreen>();
					if (ui != null)
					{
						// When a ButtonBack is on screen, entries above it are popped first, so
						// ButtonBack is on top after Close is handled.
						if (GameObject.Find("ButtonBack"))	// Before close button is pressed, ensure that any back button stack remains enters are popped.
						{
							while (backStack.Peek().name != ("ButtonBack"))
								backStack.Pop();
						}

						ui.ProcessAndroidButton(androidClick, "Close");
					}
				}
				else if (GameObject.Find("Button1"))	// Button for GP Mission Select
				{
					HdDebug.Log("---- Cancel pressed" );
					GameObject gameObject = GameObject.Find("Button1");
					UIImageButton androidClick = gameObject.GetComponent<UIImageButton>();
					PopUpThreeButton p3b = base.gameObject.GetComponentInChildren<PopUpThreeButton>();
					if(p3b != null)
						p3b.ProcessButtons(androidClick, "Button1");
				}
				// Following logic uses a stack for every back button.
				else if (backStack.Peek().name.Equals("ButtonBack") && GameObject.Find("ButtonBack"))
				{
					// Stack-based entries are handled only when the top entry's name matches and a
					// GameObject of that name still exists. The button is popped before its
					// handler runs, so each press consumes exactly one entry.
					HdDebug.Log("---- Back Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();		// Pop the button from the stack.
					mMainUITopBar.ProcessAndroidButton(button, "ButtonBack");
				}
				else if (backStack.Peek().name.Equals("CloseButton") && GameObject.Find("CloseButton"))
				{
					HdDebug.Log("---- Close Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					if(OptionPanelUI.Instance != null)
						OptionPanelUI.Instance.ProcessAndroidButton(button, "CloseButton");
				}
				else if (backStack.Peek().name.Equals("PauseButton") && GameObject.Find("PauseButton"))		// Handles pause for combat scenes.
				{
					HdDebug.Log("---- Pause Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();		// Pop the button from the stack.
					CombatController cc = CombatController.Instance;
					if(cc != null) { cc.PauseGame(); }
				}
				else if (backStack.Peek().name.Equals("Resume") && GameObject.Find("Resume"))		// Handles Back/Q for pause pop up menu
				{
					HdDebug.Log("---- Resume Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					PauseUIScript puiscript = base.gameObject.GetComponentInChildren<PauseUIScript>();
					if (puiscript != null)
						puiscript.ProcessAndroidButton(button, "Resume");
				}
				else if (backStack.Peek().name.Equals("FightButton") && GameObject.Find("FightButton"))		// Handles Back/Q for combat preparation screen after pressing gameplay fight button.
				{
					HdDebug.Log("---- Fight Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					CombatPrepareUI cpui = base.gameObject.GetComponentInChildren<CombatPrepareUI>();
					if (cpui != null)
						cpui.ProcessAndroidButton(button, string.Empty);
				}
				else if (backStack.Peek().name.Equals("NextButton") && GameObject.Find("NextButton"))		// Back for post result reward screen next button.
				{
					HdDebug.Log("---- Next Button pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					ResultScreenUI rsui = base.gameObject.GetComponentInChildren<ResultScreenUI>();
					if (rsui != null)
						rsui.ProcessAndroidButton(button, "NextButton");
				}
				else if (backStack.Peek().name.Equals("Collect") && GameObject.Find("Collect"))
				{
					HdDebug.Log("---- Collect pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					PreResultChallengeScreen prcs = base.gameObject.GetComponentInChildren<PreResultChallengeScreen>();
					if (prcs != null)
						prcs.ProcessAndroidButton(button, "Collect");
				}
				else if (backStack.Peek().name.Equals("Next") && GameObject.Find("Next"))
				{
					HdDebug.Log("---- Next pressed popped from stack" );
					UIImageButton button = backStack.Pop();
					PreResultChallengeScreen prcs = base.gameObject.GetComponentInChildren<PreResultChallengeScreen>();
					if (prcs != null)
						prcs.ProcessAndroidButton(button, "Next");
				}
			}
			else
			{
				HdDebug.Log("---- Stack empty");
			}
		}
	}
	
	/// <summary>
	/// Called by name from the native exit prompt. info is the pressed button's code as text, and
	/// Convert.ToInt32 throws if it is not numeric. Only the negative button restores prevTime; the
	/// other two buttons only log.
	/// </summary>
	public void onPressCancel(string info)
	{
		HdDebug.Log ("---- Received Call back");

		int code = Convert.ToInt32 (info);

		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEGATIVE)
		{
			Time.timeScale = prevTime;
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			HdDebug.Log ("---- Button Positive");
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEUTRAL)
		{
			HdDebug.Log ("---- Button Neutral");
		}
	}
	
	/// <summary>
	/// Time scale saved just before the exit prompt froze the game.
	/// </summary>
	float prevTime;
	
	void UpdateLoadingScreen()
	{
		// Scene progress is 0 at StartLoading, 1 at Finished, the loader's own value while
		// Loading, and 1 in any other state. Data progress is finished bundle jobs over the
		// presumed total; for example, 30 of 40 gives 0.75.
		if (mIsLoadingScene || mShowLoadingScreen > 0)
		{
			if (!mLoadingScreen.Visible)
			{
				mLoadingScreen.Visible = true;
			}

			mLoadingScreen.RefreshData();

			float sceneProgress = 1.0f;
			switch (mSceneLoader.GetLoadState())
			{
				case SceneLoader.eState.StartLoading:
					sceneProgress = 0.0f;
					break;
				case SceneLoader.eState.Finished:
					sceneProgress = 1.0f;
					break;
				case SceneLoader.eState.Loading:
					sceneProgress = mSceneLoader.GetProgress();
					break;
			}

			mLoadingScreen.UpdateSceneProgress(sceneProgress);
			mLoadingScreen.UpdateDataProgress((float)BundleManager.Instance.DoneJobCount / BundleManager.Instance.PresumedJobCountForLoad);
		}
		else if (mLoadingScreen.Visible)
		{
			mLoadingScreen.Visible = false;
		}
	}

	void UpdateGame()
	{
		if (mGameMode != null)
		{
			// Queued placements wait until the world map game mode has loaded all its assets, so
			// they only appear over a ready world map. Then the mode and the tutorial manager are
			// ticked.
			if (mFrontEndPlacements.Count>0 && mGameMode.Mode == GameMode.eMode.WorldMap && mGameMode.AllAssetLoaded)
			{
				foreach(string p in mFrontEndPlacements)
				{
					PluginUtils.ShowPlacement(p);
				}
				mFrontEndPlacements.Clear();
			}

			mGameMode.Update(mDeltaTime);
		}
		Singleton<TutorialManager>.Instance.Update(mDeltaTime);
	}

	private void LateUpdate()
	{

	}

	/// <summary>
	/// Decides whether the loaded scene gets its game mode now. With tutorials off, or for a debug
	/// scene, the mode is created at once. During a tutorial step, it is created if the step may
	/// ignore the mode or the step's mode matches the scene's. A step that wants a fight drops one
	/// loading-screen request and starts the pre-fight cut scene coroutine instead. Any other step,
	/// or no current step, creates no game mode.
	/// </summary>
	void CheckTutorialAndCreateGameMode(string sceneName)
	{
		SceneData data = Singleton<HdSceneDataManager>.Instance.GetDataById(sceneName);
		if (!Singleton<TutorialManager>.Instance.IsEnabled || data.IsDebugScene)
		{
			BundleManager.Instance.ClearLoadJobCounts(25);
			InternalCreateGameMode(sceneName);
			return;
		}
		else if (Singleton<TutorialManager>.Instance.CurrentTutorial != null && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep != null)
		{
			if (Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.CanIgnoreGameMode || data.Mode == Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.GameMode)
			{
				BundleManager.Instance.ClearLoadJobCounts(25);
				InternalCreateGameMode(sceneName);
				return;
			}
			else
			{
				if (Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.GameMode == GameMode.eMode.FightScene)
				{
					ShowLoadingScreen(false);
					StartCoroutine(CheckForCutSceneAndStartCombat());
					return;
				}
				else
				{
					string stepText = string.Format("Tutorial Name: {0} , Step {1} , Gamemode{2} , canignore{3}", Singleton<TutorialManager>.Instance.CurrentTutorial.Data.Name,
						Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name,
						Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.GameMode,
						Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.CanIgnoreGameMode);
				}
			}
		}
		else
		{
			return;
		}
	}

	private void OnApplicationFocus(bool focus)
	{
	}

	/// <summary>
	/// Going to background pauses combat before the background handling. Returning re-queries offer
	/// rewards and clears both active and scheduled local notifications.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		// Called when the app goes into the background/foreground.
		if (pause)
		{
			HdDebug.Log("DDD: Application entered background. Pausing game.");
			CombatController cc = CombatController.Instance;		// Pause Game for combat scenes. 
			if (cc != null) { UnityEngine.Debug.Log("--- Combat Controller Exists"); cc.OnApplicationPause(pause); }
			ApplicationEnteredBackground();
		}
		else
		{
			HdDebug.Log("DDD: Application entered foreground.");
			ApplicationEnteredForeground();
		
			SponsorPay.QueryRewards();
			ANotificationManager.ClearActiveNotifications();
			ANotificationManager.ClearScheduledNotifications();
		}
	}

	void OnApplicationQuit()
	{
		// This is needed in the case the "home" button was pressed twice, without interacting with the
		// application. OnApplicationQuit is not called when the application is STOPPED, but
		// OnApplicationPause is apparently not called in this specific case.
		OnApplicationPause(true);

		// Removes the three reward handlers that InitializePlugins subscribed.
		AStats.Flurry.EndSession();
		SponsorPay.RewardsReceived -= OnSponsorPayRewardsReceived;
		VideoAds.RewardsReceived -= OnVideoAdsReward;
		AAds.PlayHaven.RewardsReceived -= OnPlayHavenRewardsReceived;
	}
	
	void OnDestroy()
	{
		// Remove the static event handlers so that no event is raised on a destroyed Main.
		Singleton<PluginManager>.Instance.RemoveInitialisedDelegate(OnPluginsInitialised);
		// GPGS handlers were subscribed only when this flag was set, so they are removed under the
		// same test.
		if(m_useGooglePlayGameServices)
		{
			HdDebug.Log("DDD: Removing Cloud events");
			
			// Remove the event handlers from the PlayGameServices class.
			PlayGameServices.onConnectedToPGSHandler 							-= onGPGS_SignInSuccess;
			PlayGameServices.onDisconnectedFromPGSHandler 						-= onDisconnectedFromPGS;
			PlayGameServices.onConnectionToPGSFailed							-= onGPGSLoginFailed; 
			PlayGameServices.onCloudLoadSuccessHandler 							-= onCloudLoadSuccess; 
			PlayGameServices.onCloudConflictHandler 							-= onCloudConflict; 
			PlayGameServices.onCloudLoadNoDataHandler 							-= onCloudLoadNoData; 
			PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler 	-= onCloudLoadSuccessPostConflict; 
			PlayGameServices.onCloudLoadNetworkErrorHandler 					-= onCloudLoadNetworkError; 
		}
	}

	public void ReportMemory(string arg = "")
	{
		// Forwards to the static overload, whose body is empty, so memory reports have no effect.
		ReportMemory(false, arg);
	}

	static Dictionary<string, int> sMemoryStatsA;
	static Dictionary<string, int> sMemoryStatsB;
	static Dictionary<string, int> sMemoryStatsC;
	static Dictionary<string, int> sMemoryStatsD;

	public static void ReportMemory(bool frameUpdate, string arg = "")
	{
	}

	static int mPrevMemory = 0;

	/// <summary>
	/// Coroutine that plays the current battle's pre-fight cut scene, if it has one, waits a frame
	/// at a time while it shows, then builds the fight scene for the current battle's scene name.
	/// </summary>
	public IEnumerator CheckForCutSceneAndStartCombat()
	{
		mIsLastMapAMultiplayerEvent = false;
		CutSceneData cutScene = mPlayerClientProfile.LabourManager.CurrentBattleData.GetCutSceneByType(CutSceneData.CutSceneType.PreFight);
		if (cutScene != null)
		{

			HdDebug.Log(" Showing CutScene from Main " + cutScene.SequenceId);
			Instance.CutSceneUI.ShowCutScene(cutScene.SequenceId, false);
			while (Instance.CutSceneUI.IsShowing)
			{
				yield return null;
			}
		}

		CreateFightScene(Instance.playerProfile.LabourManager.CurrentBattleData.SceneName);
	}


	public void CreateGameMode(string sceneName)
	{
		// Raises the loading-screen count, then lets AssetValidator check for updates before
		// InternalCreateGameMode runs with sceneName. Update lowers the count once the new mode's
		// assets have loaded.
		ShowLoadingScreen(true);
		Singleton<AssetValidator>.Instance.CheckAndDownloadUpdates(InternalCreateGameMode, sceneName);
	}

	private void InternalCreateGameMode(string sceneName)
	{
		// Tears down the current mode first and records its kind in mPrevGameMode. Viewer,
		// level-select, battle-select and debug-profile modes also drop LoadedSceneData; fight,
		// world map, player stats, store and comic modes keep it.
		DestroyGameMode();

		SceneData data = Singleton<HdSceneDataManager>.Instance.GetDataById(sceneName);
		Instance.ReportMemory(" Create GameMode Start :  " + data.Mode.ToString());
		switch (data.Mode)
		{
			case GameMode.eMode.ModelView:
				mGameMode = new ModelViewer();
				DestroyLoadedSceneData();
				break;
			case GameMode.eMode.ComboView:
				mGameMode = new ComboViewer();
				DestroyLoadedSceneData();
				break;
			case GameMode.eMode.MaterialView:
				mGameMode = new MaterialViewer();
				DestroyLoadedSceneData();
				break;
			case GameMode.eMode.FightScene:
				mGameMode = new FightScene();
				break;
			case GameMode.eMode.WorldMap:
				mGameMode = new FrontEndWorldMap();
				break;
			case GameMode.eMode.PlayerStats:
				mGameMode = new PlayerStatsMode();
				break;
			case GameMode.eMode.Store:
				mGameMode = new FrontEndStore();
				break;
			case GameMode.eMode.ComicStrip:
				mGameMode = new ComicScene();
				break;
			case GameMode.eMode.LevelSelect:
				mGameMode = new LevelSelect();
				DestroyLoadedSceneData();
				break;
			case GameMode.eMode.BattleSelect:
				mGameMode = new BattleSelect();
				DestroyLoadedSceneData();
				break;
			case GameMode.eMode.DebugProfileSelect:
				mGameMode = new DebugProfileSelect();
				DestroyLoadedSceneData();
				break;
			default:
				break;
		}

		HdDebug.Log(" Created GameMode : " + mGameMode.Mode.ToString());

		Instance.ReportMemory(" Create GameMode End :  " + data.Mode.ToString());

		// Makes Update call the new mode's OnAllAssetsLoaded once bundles are idle.
		mWaitForBundleManager = true;
	}

	public UIAnchor GetUIAnchorBySide(UIAnchor.Side side)
	{
		UIAnchor anchor;
		// Returns null when Awake found no child anchor for that side.
		if (!mAnchorDict.TryGetValue(side, out anchor))
		{
			return null;
		}
		return anchor;
	}

	public void PopScene()
	{
		// Goes back one scene by pushing again the one below the top. For example, stack [A, B, C]
		// gives lastScene B, removes C and B, and PushScene(B) leaves [A, B]. With fewer than two
		// entries it reloads the bootup scene instead.
		if (mSceneStack.Count < 2)
		{
			LoadScene(kBootupScene);
			return;
		}

		string lastScene = mSceneStack[mSceneStack.Count - 2];
		mSceneStack.RemoveAt(mSceneStack.Count - 1);
		mSceneStack.RemoveAt(mSceneStack.Count - 1);

		PushScene(lastScene);
	}

	public void PushScene(string sceneName)
	{
		// Adds a scene on top of those already loaded without clearing the stack or destroying the
		// game mode. Update finishes the push once the loader is done.
		mSceneStack.Add(sceneName);

		mLoadingSceneName = sceneName;
		mIsPushingScene = true;
		if (mSceneLoader != null)
		{
			mSceneLoader.StartAdding(sceneName);
		}
		ShowLoadingScreen(true);
	}

	public void CreateFightScene(string sceneName)
	{
		HdDebug.Log(" Creating Fight scene for " + sceneName);

		// Reuses the loaded level when it matches sceneName and only builds the game mode;
		// otherwise it runs a full load. The top bar is created if needed and hidden for the
		// fight.
		BundleManager.Instance.ClearLoadJobCounts(25);
		Singleton<AssetCacheManager>.Instance.ClearUnUsedAssets();

		if (mLevelSceneName == sceneName)
		{
			CreateGameMode(sceneName);
		}
		else
		{
			HdDebug.Log(" Loading a new scene as current loaded scene name is different " + mLevelSceneName);
			LoadScene(sceneName);
		}

		if (mMainUITopBar == null)
		{
			InitializeMainUITopBar();
		}

		mMainUITopBar.Visible = false;

	}
	
	public void LoadWorldMapScene()
	{
		// This is done to minimize the race conditions. if you do not clear jobs
		// Then the bundle manager may assume you have everything and might go to busy state in next update
		BundleManager.Instance.ClearLoadJobCounts(1);
		
		// Loads Bootup_Root.StartScene through the same full-load path as LoadScene.
		Instance.LoadScene(Bootup_Root.StartScene);		
	}

	public void LoadScene(string sceneName)
	{
		// Entry point for a full scene change. Like CreateGameMode, it raises the loading count
		// and defers the work to AssetValidator, which later calls InternalLoadScene.
		ShowLoadingScreen(true);
		Singleton<AssetValidator>.Instance.CheckAndDownloadUpdates(InternalLoadScene, sceneName);
	}

	private void InternalLoadScene(string sceneName)
	{
		// Replaces the scene stack with the requested scene, then works out which level scene to
		// load with it.
		DestroyGameMode();
		HdUtils.calcuateAndPrintOutMemory(" before Loading Scene " + sceneName);

		mLoadingSceneName = sceneName;
		mLevelSceneName = string.Empty;
		mSceneStack.Clear();
		mSceneStack.Add(mLoadingSceneName);

		List<string> scenes = new List<string>();

		SceneData data = Singleton<HdSceneDataManager>.Instance.GetDataById(mLoadingSceneName);

		bool load = false;

		// A fight scene is its own level, and other modes use the current battle's scene. Debug
		// scenes skip all of this and load alone.
		if (!data.IsDebugScene)
		{
			if (data.Mode == GameMode.eMode.FightScene)
			{
				mLevelSceneName = mLoadingSceneName;
			}
			else
			{
				BattleData battleData = playerProfile.LabourManager.CurrentBattleData;
				if (battleData != null && battleData.SceneName != null) mLevelSceneName = battleData.SceneName;
			}

			if (!string.IsNullOrEmpty(mLevelSceneName))
			{
				// The level is reloaded only when it differs from LoadedSceneData's scene, so
				// moving between modes over the same level keeps it loaded.
				if (mLoadedSceneData == null || mLoadedSceneData.SceneName != mLevelSceneName)
				{
					// With its bundle present, the level is added to the stack and to the load
					// list, unless it is the requested scene itself, which is added below anyway.
					if (mSceneLoader.IsBundlePresentForScene(mLevelSceneName))
					{
						DestroyLoadedSceneData();
						if (mLoadingSceneName != mLevelSceneName)
						{
							mSceneStack.Add(mLevelSceneName);
							scenes.Add(mLevelSceneName);
						}
						load = true;
					}
					else
					{
						// Without the bundle, the previous labour's story-mission boss battle
						// scene is used instead, if there is one; otherwise the current battle's
						// scene name stays.
						Labour labour = Instance.playerProfile.LabourManager.PreviousLabour;

						if (labour != null)
						{
							Battle battle = labour.GetMission(eMissionType.StoryMission).GetBossBattle();
							if (battle != null)
							{
								mLevelSceneName = battle.BattleData.SceneName;
							}
						}
						if (mLoadedSceneData == null || mLoadedSceneData.SceneName != mLevelSceneName)
						{
							DestroyLoadedSceneData();
							mSceneStack.Add(mLevelSceneName);
							scenes.Add(mLevelSceneName);
							load = true;
						}
					}
				}
			}
			else
			{
				DestroyLoadedSceneData();
			}
		}

		// The requested scene always comes last, so the list is [level, requested] or just
		// [requested]. For example, requesting W while battle scene L is not loaded and its bundle
		// exists gives stack [W, L] and scenes [L, W].
		scenes.Add(mLoadingSceneName);
		if (mSceneLoader != null)
		{
			// Force the players to be visible when entering the store or a fight scene.
			if (data.Mode == GameMode.eMode.Store || data.Mode == GameMode.eMode.FightScene)
				mPlayerClientProfile.PlayerManager.SetVisibilityOfPlayers(true);
			// Bundle loading is used only when a level is being loaded and BundleManager loads
			// assets from bundles.
			if (load && BundleManager.Instance.LoadAssetsFromBundles)
			{
				mSceneLoader.StartLoadingFromBundles(mLevelSceneName, scenes);
			}
			else
			{
				mSceneLoader.StartLoading(scenes);
			}
			
		}

		// Tells Update and UpdateLoadingScreen that a full load is under way.
		mIsLoadingScene = true;
	}

	public void ShowLoadingScreen(bool show)
	{
		// Requests are counted: each true adds one, and each false removes one but never goes
		// below zero. For example, two shows and one hide leave the count at 1, so the screen is
		// still visible. The loading sound plays only on the step from zero to one.
		if (show)
		{
			if (mShowLoadingScreen <= 0)
			{
				PreLoadedSounds.GameplaySounds.OnLoadingScreen();
			}

			mShowLoadingScreen++;
			HdDebug.Log(string.Format("ShowLoadingScreen:  show: true,+1 , Count {0}", mShowLoadingScreen));

			// Force update
			UpdateLoadingScreen();
		}
		else
		{
			if (mShowLoadingScreen > 0)
			{
				mShowLoadingScreen--;
			}
			HdDebug.Log(string.Format("ShowLoadingScreen:  show: false,-1 , Count {0}", mShowLoadingScreen));
		}
	}

	public void PostConfigLoad()
	{
		// Loads the client profile, then the server profile from PlayerServerProfile.xml under the
		// app root.
		string pathRoot = OutputFile.getAppRoot();
		mPlayerClientProfile.Load();

		mPlayerServerProfile.load(pathRoot + "PlayerServerProfile.xml");
	}

	public GameObject GetMainCamera()
	{
		if(mMainCameraObj == null)
		{
			HdDebug.Log(" Creating MainCamera now ");
			CreateMainCamera();
		}
		return mMainCameraObj;
	}

	public void PostProfileLoad()
	{
		// Order matters: the session is counted and players are set up before the managers
		// initialise, and the tutorial starts before its state is read. While a tutorial is
		// unfinished, the mission is forced to the last unlocked labour and the tutorial's mission
		// type. The current battle is then the last open battle of the selected mission.
		playerProfile.IncrementSession();
		playerProfile.PlayerManager.Init();
		Singleton<AssetValidator>.Instance.Start(Settings.GetFloat("cache_update_time_in_min"));
		Singleton<SoundManager>.Instance.LoadPersistantAudioBundles();
		mNotificationManager.Initialize();
		Singleton<HdEnergyManager>.Instance.Initialize();
		Singleton<XpManager>.Instance.Initialize();
		Singleton<TutorialManager>.Instance.Start();
		LabourManager labourManager = Instance.playerProfile.LabourManager;
		if (Singleton<TutorialManager>.Instance.IsEnabled && !Singleton<TutorialManager>.Instance.IsCompleted)
		{
			labourManager.SetSelectedMission(labourManager.LastUnlockedLabourIndex, Singleton<TutorialManager>.Instance.CurrentTutorial.Data.MissionType);
		}
		Instance.playerProfile.LabourManager.CurrentBattleData = labourManager.CurrentLabour.GetSelectedMission().GetLastOpenBattleData();
		
		// The game center starts only after the tutorial is completed.
		if (Singleton<TutorialManager>.Instance.IsCompleted)
		{
			Singleton<HdGameCenter>.Instance.Init();
		}

		// For example, 40 actual jobs give a presumed 50.
		BundleManager.Instance.PresumedJobCountForLoad = BundleManager.Instance.ActualJobCountForLoad + 10;		// 10 to accommodate for delayed asset loading on settings and plugins.
	}

	public void DebugShowSettingsPopup(Settings settings)
	{

	}

	public void OnSettingsLoaded(object data, string filePath, string assetID)
	{
		// Hands the settings data on, creates the localization manager on the first call, and
		// re-initialises it from settings on every call.
		Instance.Settings.OnDataLoaded(data, filePath, assetID);
		if (mLocalizationManager == null)
		{
			mLocalizationManager = new HdLocalizationManager();
		}

		mLocalizationManager.InitFromSettings();
	}

	public void InitializeCutSceneUI()
	{
		if (mCutSceneUIManager == null)
		{
			mCutSceneUIManager = new CutSceneUIManager();
		}
		mCutSceneUIManager.Initialize();
	}

	public void ShowNetworkPopup(string title, string desc, PopUpBase.OnButtonPressed callback)
	{
		// One network popup is reused. It is created on the first call and moved to z -100, then
		// only retitled on later calls. With no callback, OK destroys it and clears the field so
		// the next call builds a new one; a supplied callback leaves the field set.
		if (mNetworkPopup == null)
		{
			mNetworkPopup = mPopUpUIManager.InitializePopUpOkButton();
			
			Vector3 pos = mNetworkPopup.gameObject.transform.position;
			mNetworkPopup.gameObject.transform.position = new Vector3 (pos.x, pos.y, -100);
		}

		mNetworkPopup.SetTitle(title);
		mNetworkPopup.SetUserText(desc);

		if (callback != null)
		{
			mNetworkPopup.SetDelegates(callback, null, null, null);
		}
		else
		{
			mNetworkPopup.SetDelegates(DestroyNetworkPopup, null, null, null);
		}
	}

	public void DestroyNetworkPopup(System.Object userData)
	{
		// Destroys the popup stack's top entry and forgets the stored reference.
		mPopUpUIManager.DestroyTOS();
		mNetworkPopup = null;
	}

	public void LoadXmlData()
	{
		// Resets the job counts, then queues every configuration file as an asynchronous bundle
		// job with the loader that parses it. Localization and fonts start first, and both cut
		// scene files feed the same manager. It needs mLocalizationManager from OnSettingsLoaded
		// and the managers from InitManagers.
		BundleManager bm = BundleManager.Instance;
		bm.ClearLoadJobCounts(45);

		mLocalizationManager.StartLoad(true);
		mFontManager.StartLoading();
		
		bm.LoadTextAsync("BundleData/BundleMaps/PackageMap.json.txt",
						 mPackageDataManager.PackageMapData.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/GFXSettings.xml"), 
			             Singleton<HdPlatform>.Instance.OnAssetLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Plugins.xml"), 
						 Singleton<PluginManager>.Instance.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/ChordsServerConfig.xml"), 
						 Singleton<HdServer>.Instance.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/BGMusic.xml"),
						 Singleton<HdBGMDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/SceneData.xml"),
						 Singleton<HdSceneDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/ParticleModels.xml"),
						 Singleton<ParticleManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Achievements.xml"), 
						 mPlayerClientProfile.AchievementManager.OnAssetLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Leaderboards.xml"), 
						 mPlayerClientProfile.LeaderboardManager.OnAssetLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Challenges.xml"), 
						 mPlayerClientProfile.ChallengeSystem.OnAssetLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/FightingPitEventData.xml"),
						 Singleton<HdFightingPitEventDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/ContractFightEventData.xml"),
						 Singleton<HdContractFightEventDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/FinishingMoveData.xml"),
						 Singleton<HdFinishingMoveDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/Labours/Labours.xml"),
						 Singleton<HdLabourPackageDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/Items.xml"), 
						 Singleton<HdItemDataManager>.Instance.OnItemDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/ItemStats.xml"),
						 Singleton<HdItemDataManager>.Instance.OnItemStatsLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/VisualUpgrades.xml"),
						 Singleton<HdItemDataManager>.Instance.OnItemVisualsLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigFrontEnd/SalesPack.xml"),
						 Singleton<HdSalesPackManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Heroes.xml"),
						 Singleton<HdHeroDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Enemies2.xml"),
						 Singleton<HdEnemyDataManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/EnemyComboProbability.xml"),
						 Singleton<HdEnemyAttackComboProbabilityManager>.Instance.OnDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigPlayerData/PlayerComboAttackData.xml"),
						 Singleton<HdComboAnimDataManager>.Instance.OnPlayerDataLoaded,
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/CutsceneData.xml"), 
						 mCutSceneDataManager.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/CutsceneSequences.xml"), 
						 mCutSceneDataManager.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/shaders.xml"), 
						 mShaderManager.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		bm.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/XPLevels.xml"), 
						 Singleton<XpManager>.Instance.OnDataLoaded, 
						 BundleJob.AssetType.Config);

		mPreLoadedSoundData.LoadAudioEvents();

		// Makes Update run OnAllAssetsLoaded once every queued job has finished.
		mWaitForBundleManager = true;
	}

	void OnAudioBundleLoaded(string bundleName)
	{

	}
	private void DestroyGameMode()
	{
		// Records the mode being left, clears the three UI stacks, then destroys the mode; it does
		// nothing when there is no mode.
		if (mGameMode != null)
		{
			HdDebug.Log(" DestroyGameMode " + mGameMode.Mode.ToString());
			mPrevGameMode = mGameMode.Mode;
			mGamePlayUIManager.DestroyStack();
			mPopUpUIManager.DestroyStack();
			mPreResultScreenUIManager.DestroyStack();
			mGameMode.Destroy();
			mGameMode = null;
		}
	}

	void OnAllAssetsLoaded()
	{
		// Re-applies the loaded level's lightmaps and fog once assets are ready.
		if (mLoadedSceneData != null)
		{
			mLoadedSceneData.ResetLightMaps();
			mLoadedSceneData.ResetFog();
		}
	}

	private void DestroyLoadedSceneData()
	{
		if (mLoadedSceneData != null)
		{
			mLoadedSceneData.Destroy();
			mLoadedSceneData = null;
		}
	}
	public void InitManagers()
	{
		// Creates the managers that Update ticks and registers OnPluginsInitialised with the
		// plugin manager. Audio sources are attached to Main's own GameObject.
		mPackageDataManager = new PackageDataManager();
		mNotificationManager = new HdNotificationManager();
		mFontManager = new FontManager();

		Singleton<PluginManager>.Instance.AddInitialisedDelegate(OnPluginsInitialised);

		mCutSceneDataManager = new CutSceneDataManager();

		Singleton<AudioManager>.Instance.CreateAudioSources(gameObject);
		mShaderManager = new HdShaderManager();
		mWaitForBundleManager = true;
		mGamePlayUIManager = new GamePlayUIManager();
		mPopUpUIManager = new PopUpUIManager();
		mPreResultScreenUIManager = new PreResultScreenUIManager();
		mPreResultScreenUIManager.SetDelegate();

		mPreLoadedSoundData = new PreLoadedSoundData();
	}

	void CreateMainCamera()
	{
		// Instantiated once from a prefab and excluded from scene unloading, so it lives for the
		// whole session.
		mMainCameraObj = (GameObject)Instantiate((GameObject)HdResources.Load("Core/Prefabs/FightScene/MainCamera", null));
		mMainCameraObj.name = "MainCamera";
		DontDestroyOnLoad(mMainCameraObj);
	}

	private void ApplicationEnteredBackground()
	{
		// Plugins are told only once the plugin manager exists and is initialised.
		if (Singleton<PluginManager>.Exists && Singleton<PluginManager>.Instance.IsInitialized)
		{
			Singleton<PluginManager>.Instance.ApplicationEnteredBackground();
		}

		if (mGameMode != null)
		{
			mGameMode.OnApplicationEnterBackgound();
		}
	}

	private void ApplicationEnteredForeground()
	{
		// On return, connectivity is rechecked, a new session is counted, plugins are notified and
		// the launch placement is shown. Downloads are interrupted, localization reloads with
		// StartLoad(false) rather than the StartLoad(true) that LoadXmlData uses, and the server
		// is told.
		Singleton<InternetReachability>.Instance.ForceUpdate();

		if (mPlayerClientProfile != null)
		{
			mPlayerClientProfile.IncrementSession();
		}

		if (Singleton<PluginManager>.Exists && Singleton<PluginManager>.Instance.IsInitialized)
		{
			// Inform plugins if applicable
			Singleton<PluginManager>.Instance.ApplicationEnteredForeground();
			PluginUtils.ShowPlacement("game_launch");
		}

		if (Singleton<CacheManager>.Exists)
		{
			Singleton<CacheManager>.Instance.InterruptDownloads();
		}

		if (mLocalizationManager != null)
		{
			mLocalizationManager.StartLoad(false);
		}
		if (Singleton<HdServer>.Exists)
		{
			Singleton<HdServer>.Instance.ApplicationEnteredForeground();
		}

	}

	public void InitializeMainUITopBar()
	{
		Instance.ReportMemory(" InitializeMainUITopBar Start ");
		// Built once from a prefab. If the prefab lacks a MainUITopBar component, the field stays
		// null and a later call tries again.
		if (mMainUITopBar == null)
		{
			GameObject MainUITopBarPrefab = Resources.Load("Core/Prefabs/WorldMapScene/MainUITopBar") as GameObject;
			GameObject mainUITopBar = Instantiate(MainUITopBarPrefab) as GameObject;
			mMainUITopBar = mainUITopBar.GetComponent<MainUITopBar>();
			if (mMainUITopBar != null)
			{
				mMainUITopBar.Initialize();
			}
		}
		Instance.ReportMemory(" InitializeMainUITopBar End ");
	}

	void OnPluginsInitialised()
	{
		// Routes HdAnalytics output to two analytics plugins and the server log, then waits for
		// localization before configuring the rating prompt.
		PluginKontagent kontagent = Singleton<PluginManager>.Instance.Kontagent;
		PluginGoAnalytics goAnalytics = Singleton<PluginManager>.Instance.GoAnalytics;
		Singleton<HdAnalytics>.Instance.AddLogger(new HdAnalytics.LogDelegate(kontagent.Log));
		Singleton<HdAnalytics>.Instance.AddLogger(new HdAnalytics.LogDelegate(goAnalytics.Log));
		Singleton<HdAnalytics>.Instance.AddLogger(new HdAnalytics.LogDelegate(Singleton<HdServer>.Instance.Log));

		Analytics.Initialise();

		mLocalizationManager.AddOnLoadedEvent(OnLocalizationLoaded);
		Instance.ReportMemory(" OnPluginsInitialised ");		
	}

	void OnLocalizationLoaded()
	{
		// Passes the localized rating-prompt texts to the plugin and subscribes to mission events,
		// so a "rateme_sigevent" opens the prompt.
		PluginAppirater rateMe = Singleton<PluginManager>.Instance.Appirater;
		string title = mLocalizationManager.Localize("rateme_title");
		string message = mLocalizationManager.Localize("rateme_body");
		string yes = mLocalizationManager.Localize("rateme_yes");
		string no = mLocalizationManager.Localize("rateme_no");
		string later = mLocalizationManager.Localize("rateme_later");
		rateMe.SetReady(title, message, yes, no, later);
		mPlayerClientProfile.LabourManager.RegisterForCustomEvents(OnCustomMissionEvent);

		// moved to the end since the game load was stuck after JSON changes
		// in some cases, IAP was initialized after getting validated.
		// showing No IAP Setup Panel
		PluginGoAnalytics goAnalytics = Singleton<PluginManager>.Instance.GoAnalytics;
		goAnalytics.Start();
	}

	void OnCustomMissionEvent(string eventName)
	{
		switch (eventName)
		{
			case "rateme_sigevent":
				ShowRateMePrompt();
				break;
		}
	}

	public void IncrementMissionCompletedCount()
	{
		// Counts only when the store supports review requests. For example, with the count at 4,
		// the next mission makes it 5, which reaches MAX_MISSIONS_BEFORE_PROMPT.
		if (!Marketplace.IsSupported(StoreCapability.GetReview))
		{
			return;
		}

		missionAccomplishedCount++;
		if (missionAccomplishedCount >= MAX_MISSIONS_BEFORE_PROMPT)
		{
			ShowRateMePrompt();
		}
	}

	public void ShowRateMePrompt()
	{
		if (!Marketplace.IsSupported(StoreCapability.GetReview))
		{
			return;
		}

		// The counter resets even when the user has already rated. The alert's answer goes to
		// rtgAlertCallback by name, with yes as the positive button and later as the negative one.
		missionAccomplishedCount = 0;
		if (!Instance.playerProfile.hasUserRatedTheGame)
		{
			AJavaTools.UI.ShowAlert(this.name, "rtgAlertCallback", mLocalizationManager.Localize("rateme_title"), mLocalizationManager.Localize("rateme_body"), mLocalizationManager.Localize("rateme_yes"), mLocalizationManager.Localize("rateme_later"), string.Empty);
		}
	}

	public void rtgAlertCallback(string info)
	{
		// Only the positive button counts. The rated flag is saved before the store page opens, so
		// the prompt is not offered again.
		int code = Convert.ToInt32(info);

		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			Instance.playerProfile.SetHasUserRatedTheGame(true);
			Instance.playerProfile.Save();
			Marketplace.LaunchRateTheGame();
		}
	}

	public void AddFrontEndPlacement(string placement)
	{
		// Placements wait in mFrontEndPlacements until UpdateGame finds the world map fully
		// loaded.
		mFrontEndPlacements.Add(placement);
	}

	class PluginLogHandler : Logging.HandlerBase
	{
		public override void Emit(ref Logging.LogRecord record)
		{
			System.String str = Format(ref record);
		}
	}

	private void DebugInitialize()
	{
		// Binds the four overlay toggles from debug settings, starts the debug log and sends debug
		// menu commands to OnDebugMenuCommand. The menu XML is loaded last.
		Instance.ReportMemory(" DebugInitialize Start ");
		Singleton<DebugSettings>.Instance.Initialize();
		Settings settings = Singleton<DebugSettings>.Instance.Settings;
		mSettingRenderFps = settings.GetBool("ShowFps");
		mSettingRenderMemory = settings.GetBool("ShowMemory");
		mSettingRenderDebugInfo = settings.GetBool("ShowDebugInfo");
		mSettingRenderServer = settings.GetBool("ShowServer");

		DebugLog debugLog = Singleton<DebugLog>.Instance;
		debugLog.Initialize();

		string buildType = null;

		buildType = "Final";

		DebugPrintInfo(buildType);

		DebugMenu debugMenu = Singleton<DebugMenu>.Instance;
		debugMenu.SetCommandCallback(OnDebugMenuCommand);
		Instance.ReportMemory(" DebugInitialize End ");
		debugMenu.Load("Debug/DebugMenu.xml");
	}

	private void DebugInitializeConsole()
	{
	}

	void DebugRenderInfo2d()
	{
		// Draws a half-transparent box at the top right and writes one line per row, moving r.y by
		// textHeight each time. Rows are fps 2, server 3, memory 1 and screen 1, so all four
		// toggles give 7 rows and a box textHeight * 7 + 8 high. The box starts 18 widths of "W"
		// in from the right edge, shifted back by 8.
		if (!mSettingRenderFps.Value && !mSettingRenderMemory.Value && !mSettingRenderDebugInfo.Value && !mSettingRenderServer.Value)
		{
			return;
		}
		DebugRenderer ren = Singleton<DebugRenderer>.Instance;
		float textHeight = ren.TextHeight;
		float BORDER_SIZE = 4;
		int count = 0;
		if (mSettingRenderFps.Value)
		{
			count += 2;
		}
		if (mSettingRenderServer.Value)
		{
			count += 3;
		}
		if (mSettingRenderMemory.Value)
		{
			count += 1;
		}
		if (mSettingRenderDebugInfo.Value)
		{
			count += 1;
		}

		float w = ren.CalculateTextWidth("W"); // max width.
		Rect r = new Rect(Singleton<HdNGui>.Instance.GetVirtualWidth() - (w * 18) + (2 * BORDER_SIZE), 0.0F, Singleton<HdNGui>.Instance.GetVirtualWidth(), textHeight * count + 2 * BORDER_SIZE);

		ren.Rect2d(r, new Color(0, 0, 0, 0.5f));
		r.x += BORDER_SIZE;
		r.y -= BORDER_SIZE;
		if (mSettingRenderFps.Value)
		{
			// The bracketed values use this frame's unscaled delta, and the others use the
			// average. For example, an average of 0.02 s shows 50.0 fps and 20.0 ms.
			float delta = mDeltaTime / Time.timeScale;
			float deltaMS = mFrameDeltaTime.Average * 1000.0f;
			float fps = 1f / mFrameDeltaTime.Average;

			float instantFps = 1.0f / delta;
			float deltaMSInstant = delta * 1000.0f;

			ren.Text2d(r, string.Format("fps:{0:0.0}({1:0.0})", fps, instantFps));
			r.y -= textHeight;

			ren.Text2d(r, string.Format("ms: {0:0.0}({1:0.0})", deltaMS, deltaMSInstant));
			r.y -= textHeight;
		}
		if (mSettingRenderServer.Value)
		{
			// The placeholders stay when the server time is not valid.
			string time = "--:--.--";
			string date = "--/--/----";

			HdServer server = Singleton<HdServer>.Instance;
			if (server.IsTimeValid())
			{
				System.DateTime serverTime = Singleton<HdServer>.Instance.ServerTime;
				time = string.Format("{0:00}:{1:00}.{2:00}", serverTime.Hour, serverTime.Minute, serverTime.Second);
				date = string.Format("{0:00}/{1:00}/{2:0000}", serverTime.Day, serverTime.Month, serverTime.Year);
			}
			ren.Text2d(r, string.Format("Logged in:{0}", server.IsLoggedIn()));
			r.y -= textHeight;

			ren.Text2d(r, string.Format("st:{0}", time));
			r.y -= textHeight;

			ren.Text2d(r, string.Format("sd:{0}", date));
			r.y -= textHeight;
		}

		if (mSettingRenderMemory.Value)
		{
			int memory = HdNativeUtils.CurrentUsedMemory();

			// Converts bytes to megabytes; for example, 52428800 bytes reads 50.0 mb.
			float memoryMb = memory * (1.0f / (1024.0f * 1024.0f));

			ren.Text2d(r, string.Format("Memory :{0:0.0} mb", memoryMb));

			r.y -= textHeight;
		}

		if (mSettingRenderDebugInfo.Value)
		{
			ren.Text2d(r, string.Format("Screen :{0}x{1}", Screen.width, Screen.height));
			r.y -= textHeight;
		}
	}

	void OnDebugMenuCommand(string command)
	{
		// A command that names a scene of SceneData (the debug modes' scenes) loads it.
		if (Singleton<HdSceneDataManager>.Instance.GetDataById(command) != null)
		{
			LoadScene(command);
		}
		// DebugMenu.KillAll's command: the enemy on stage falls as if struck, and the fight goes on as after any death.
		else if (command == "KillAllEnemies" && CombatController.Instance != null)
		{
			EnemyController enemy = CombatController.Instance.EnemyControllerWrapper;
			enemy.ReduceHitPoints(enemy.CurrentHitPoints, true);
		}
	}

	private void DebugPrintInfo(string buildType)
	{
	}

	void DebugRender()
	{

	}

	public GameObject GetPreloadedHud()
	{
		// Creates the HUD on the first request.
		if(mHudGameObject == null)
		{
			HdDebug.Log(" Creating Hud now ");
			PreloadHud();
		}
		return mHudGameObject;
	}

	public void PreloadHud()
	{
		Instance.ReportMemory(" PreloadHud Start ");
		// The combat HUD is instantiated once under the Center anchor and kept inactive; later
		// calls only deactivate it.
		if (mHudGameObject == null)
		{
			GameObject hudPrefab = HdResources.Load("Core/Prefabs/Hud/CombatHUDPanel", null) as GameObject;
			mHudGameObject = Instantiate(hudPrefab) as GameObject;
			Utils.SetParent(mHudGameObject.transform, Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
			mHudGameObject.SetActive(false);
		}
		else
		{
			mHudGameObject.SetActive(false);
		}
		Instance.ReportMemory(" PreloadHud End ");
	}

	// ---- Amazon & iCloud Android Save File execution ----

	private void InitializePlugins()
	{
		// Registers the plugins with Main's GameObject and subscribes the reward and notification
		// handlers. It then sets m_useGooglePlayGameServices for IsBuildGoogle or IsBuildTStore
		// builds and builds _saveFile, both of which the cloud-save coroutine started next in
		// Awake needs.
		HdDebug.Log("DDD: Initialize Android Plugins.");

		#region UTILS
		AJavaTools.Init(gameObject);					// << ANDROID PLUGIN INIT - DO NOT REMOVE!
		AJavaTools.Util.VerifySignature();

		AAds.Init(gameObject);
		
		// ---- Zenmetor.Plugins.AAds.Events ----
		SponsorPay.Init();
		SponsorPay.RewardsReceived += OnSponsorPayRewardsReceived;
		// ---------------------------------  		

		// ---- Zenmetor.Plugins.AStats.Events ----
		AStats.Flurry.StartSession();
		AAds.ChartBoost.Init();

		AAds.PlayHaven.Init(gameObject.name);
		AAds.PlayHaven.RewardsReceived 					+= OnPlayHavenRewardsReceived;
		VideoAds.Init();
		VideoAds.RewardsReceived += OnVideoAdsReward;

		Gifting.Init();
		Gifting.RewardsReceived							+= OnGiftingRewardsReceived;
		#endregion
		
		#region ANALYTICS
		// ---- Zenmetor.Plugins.AStats.Events ----
		AStats.Init();
		Kontagent.Init();
		AdX.Init();
		AStats.MobileAppTracking.Init();

		AStats.Nanigans.Init(string.Empty);

		#endregion
		
		#region STORE SPECIFIC
		AInAppPurchase.Init();

		// ---- Zenmetor.Plugins.AStats.Events ----
		ANotificationManager.Init(string.Empty);
		#endregion
		
		#region MORE
		// ---- Zenmetor.Plugins.ACustomerSupport.Events ----
		CustomerSupport.Init();
		CustomerSupport.NotificationReceived += OnCustomerSupportNotificationReceived;
		numberOfNotifs = CustomerSupport.NotificationCount;

		m_useGooglePlayGameServices = AJavaTools.Properties.IsBuildGoogle() || AJavaTools.Properties.IsBuildTStore();
		_saveFile = OutputFile.getAppRoot () + PlayerClientProfile.FileName;
		#endregion
	}

	public static IEnumerator CacheBundleFile(string srcPath, string dstPath)
	{
		// Coroutine that copies srcPath to dstPath once, leaving an existing dstPath alone. The
		// WWW is yielded so the download completes before its bytes are written. If the WWW could
		// not be created, null is yielded and nothing is written.
		HdDebug.Log("DDD: CacheBundleFile(" + srcPath + ", " + dstPath);
		Instance.bundlesCached = false;
		if (!File.Exists(dstPath))
		{
			HdDebug.Log("DDD: CacheBundleFile - caching = " + srcPath);

			WWW wwwBundle = null;

			try
			{
				wwwBundle = new WWW(srcPath);
			}
			catch(Exception e)
			{
				HdDebug.Log("DDD: Failed to cache bundle at " + srcPath + " because " + e);
			}
			
			yield return wwwBundle;

			if(wwwBundle == null)
			{
				HdDebug.Log("DDD: CacheBundleFile null");
			}
			else
			{
				HdDebug.Log("DDD: CacheBundleFile " + wwwBundle.text);

				using (FileStream fs = new FileStream(dstPath, FileMode.Create))
				{
					fs.Write(wwwBundle.bytes, 0, wwwBundle.bytes.Length);
					fs.Close();
				}
				wwwBundle.Dispose();
			}
		}
		else
		{
			HdDebug.Log("DDD: CacheBundleFile - file exists, not caching = " + srcPath);
		}

		Instance.bundlesCached = true;
	}

	// ****+++ ANDROID DEVICE AND OUTPUT FILE FUNCTIONS ***+++

	private void StartCopyStreamingFiles()
	{
		// Copies the two JSON files on every launch, replacing earlier copies. The bundled zips
		// are copied only when the local cache folder is missing or this is the first launch of
		// this version.
		HdDebug.Log("DDD: StartCopyStreamingFiles");

		string streamingPath = Application.streamingAssetsPath;
		string dataPath = Application.persistentDataPath;


		HdDebug.Log("DDD: StartCopyStreamingFiles hashes");

		CopyStreamingFiles(streamingPath + "/hashes.json", dataPath + "/hashes.json", false);

		HdDebug.Log("DDD: StartCopyStreamingFiles s3Mapping");

		CopyStreamingFiles(streamingPath + "/s3mapping.json", dataPath + "/s3mapping.json", false);

		HdDebug.Log("DDD: StartCopyStreamingFiles Bundles");

		CopyStreamingFiles(streamingPath + "/Cache/Bundles/local", dataPath, true);
	}

	private void CopyStreamingFiles(string src, string dst, bool bundles)
	{
		// For a single file, downloads src through WWW, waits in a loop until the download is
		// done, and writes dst with FileMode.Create, so an old copy is replaced. For bundles, it
		// creates the cache folder when needed and calls itself for each
		// CacheManager.StreamingAssets entry with ".zip" appended.
		if (!bundles)
		{
			HdDebug.Log("DDD: CopyStreamingFiles " + dst + " file does not exist");
			
			WWW m_www = null;

			try
			{
				m_www = new WWW(src);
			}
			catch(Exception e)
			{
				HdDebug.Log("DDD: Failed to cache bundle at " + src + " because " + e);
				return;
			}
			
			while (!m_www.isDone){}	// Block until asset is finished loading.

			if (m_www != null)
			{
				using (FileStream fs = new FileStream(dst, FileMode.Create))
				{
					fs.Write(m_www.bytes, 0, m_www.bytes.Length);
					fs.Close();
				}
				m_www.Dispose();
			}
		}
		else
		{
			if (!Directory.Exists(dst + "/Bundles/bundles/local/") || AJavaTools.Util.IsFirstLaunchThisVersion())	// <<<< if cache does not exist or this is the first launch of this version, re-create and copy the cache.
			{
				Directory.CreateDirectory(dst + "/Bundles/bundles/local");
				for (int i = 0; i < CacheManager.StreamingAssets.Length; i++)
				{
					string fileName = "/" + CacheManager.StreamingAssets[i] + ".zip";
					CopyStreamingFiles(src + fileName, dst + "/Bundles/bundles/local/" + fileName, false);
				}
			}
		}
	}

    private void OnVideoAdsReward(object sender, RewardsReceivedEventArgs e)
    {
        // Sums all reward amounts, confirming each one, then grants the total as hard currency in
        // one step with a single prompt. For example, rewards of 5 and 10 grant 15.
        HdDebug.Log("DDD: OnVideoAdsReward");

        int total = 0;
        foreach (IReward reward in e.Rewards)
        {
            int amount = reward.Amount;
            total += amount;
            reward.Confirm();
        }

        HdDebug.Log("DDD: OnVideoAdsReward total " + total);
        playerProfile.AddHardCurrency(total, PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward", false);
        ShowRewardReceivedPrompt(total, true);
    }
    
    private void OnSponsorPayRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		// Same flow as OnVideoAdsReward: sum, confirm each reward, grant the total as hard
		// currency and show one prompt.
		HdDebug.Log("DDD: OnSponsorPayReward");

		int total = 0;
		foreach (IReward reward in e.Rewards)
		{
			int amount = reward.Amount;
			total += amount;
			reward.Confirm();
		}

		HdDebug.Log("DDD: OnSponsorPayReward total " + total);
		playerProfile.AddHardCurrency(total, PlayerClientProfile.EconomyType.Mission , "Reward", "MissionReward", false);
		ShowRewardReceivedPrompt(total, true);
	}
	
	void OnPopupOk(System.Object userData)
	{
		// OK handler for the reward popups; it removes the top popup.
		Instance.PopUpUIManager.DestroyTOS();
	}
	
	private void OnGiftingRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		// Each reward is handled on its own: "HC" adds hard currency and "SC" adds soft currency,
		// each with its own prompt, while other types are only logged. Every reward is confirmed,
		// whether handled or not.
		foreach (IReward reward in e.Rewards)
		{
			int amount = reward.Amount;
			switch (reward.Type)
			{
				case "HC":
					playerProfile.AddHardCurrency(amount, PlayerClientProfile.EconomyType.Invalid , "Reward", "Reward", false); 
					ShowRewardReceivedPrompt(amount, true);
					break;
				case "SC":
					playerProfile.AddSoftCurrency(amount, PlayerClientProfile.EconomyType.Invalid , "Reward", "Reward", false);
					ShowRewardReceivedPrompt(amount, false);
					break;
				default:
					UnityEngine.Debug.Log ("KIP NOT IMPLEMENTED!");
					break;
			}
			
			reward.Confirm();
		}
	}
	
	private void OnPlayHavenRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		// Ignored unless the event reports success. Each reward's type is looked up as an IAP id,
		// and one matching item is added to the profile.
		if (!e.Successful)
		{
			return;
		}

		foreach (IReward reward in e.Rewards)
		{
			int amount = reward.Amount;
			string type = reward.Type;

			ItemData input = Singleton<HdItemDataManager>.Instance.GetDataByIapId(type);
			Instance.playerProfile.AddRewardItem(new InventoryItem(input, 0, 1));
			
			reward.Confirm();
		}
	}
	
	private void OnCustomerSupportNotificationReceived(object sender, NotificationReceivedEventArgs e)
	{
		int numberOfNotifications = e.NotificationCount;
		numberOfNotifs = numberOfNotifications;
	}
	
	public void SetIAPPrices()
	{
		// Fills each validated product's item with title, description, currency and price. The
		// item's own price is the default; when mProductAndroid has entries, TryGetValue replaces
		// it, and a miss sets price to null because out parameters receive their default.
		List<Zenmetor.IAP.Product> p = Zenmetor.IAP.validatedProducts;

		foreach (Zenmetor.IAP.Product product in p)
		{
			IapItem item = Singleton<PluginManager>.Instance.Iap.GetItem(product.productIdentifier);
			string price = item.Price;

			if (mProductAndroid != null && mProductAndroid.Count > 0)
			{
				mProductAndroid.TryGetValue(product.productIdentifier.ToLower(), out price);
			}

			item.SetProductInfo(product.title, product.description, price, product.currencyCode);
		}
	}
	
	public void QuitGame()
	{
		// Quits after half a second through CoQuit.
		StartCoroutine(CoQuit());
	}

	private static IEnumerator CoQuit()
	{
		HdDebug.Log("DDD: Quiting Application");
		yield return new WaitForSeconds(0.5f);
		Application.Quit();
	}

	//========================================================================
	//==== AMAZON/ICLOUD FIELDS & METHODS ====================================
	//========================================================================
	public static bool _autoSave
	{
		get
		{
			// Builds where IsBuildAmazon is false report GPGS sign-in, and builds where it is true
			// report true; any exception yields false.
			try
			{
				if (!AJavaTools.Properties.IsBuildAmazon())
				{
					return PlayGameServices.IsSignedIn;
				}
				else if (AJavaTools.Properties.IsBuildAmazon())
				{
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				HdDebug.Error("DDD: Error getting _autoSave flag. " + e);
				return false;
			}
		}
	}

	/// <summary>
	/// Set in InitializePlugins for IsBuildGoogle or IsBuildTStore builds; it gates GPGS setup and
	/// teardown.
	/// </summary>
	public bool m_useGooglePlayGameServices { get; set; }
	
	// Checks for a cloud save before loading the game.
	public IEnumerator AndroidSetupCloudSaveDataBeforeLoad()
	{
		// Starts GPGS only on builds that use it. Both waiting flags are raised before
		// initialisation, so callbacks that fire during it find them set. The single yield ends
		// the coroutine right after this setup.
		HdDebug.Log("DDD: AndroidSetupCloudSaveDataBeforeLoad()");
		if (AJavaTools.Properties.IsBuildAmazon())
		{
		}
		else if (m_useGooglePlayGameServices)
		{
			m_waitingForGpgsInit = true;
			_pauseForGoogleSignIn = true;
			InitializeGooglePlayGameServicesSocialFeatures();
		}
		else
		{
			HdDebug.Log("DDD: No social services available. -> " + m_useGooglePlayGameServices);
		}

		yield return null;
	}

	public void InitializeGooglePlayGameServicesSocialFeatures()
	{
		HdDebug.Log("DDD: InitializeGooglePlayGameServicesSocialFeatures() -> Start");
		// All handlers are attached before PlayGameServices.Initialize, so no early callback is
		// missed; OnDestroy detaches the same eight.
		if (m_useGooglePlayGameServices)
		{
			HdDebug.Log("DDD: googlePlayGameServicesInit()");

			PlayGameServices.onConnectedToPGSHandler 								+= onGPGS_SignInSuccess;
			PlayGameServices.onDisconnectedFromPGSHandler 							+= onDisconnectedFromPGS;
			PlayGameServices.onConnectionToPGSFailed								+= onGPGSLoginFailed;

			PlayGameServices.onCloudLoadSuccessHandler 								+= onCloudLoadSuccess; 
			PlayGameServices.onCloudConflictHandler 								+= onCloudConflict; 
			PlayGameServices.onCloudLoadNoDataHandler 								+= onCloudLoadNoData; 
			PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler 		+= onCloudLoadSuccessPostConflict; 
			PlayGameServices.onCloudLoadNetworkErrorHandler 						+= onCloudLoadNetworkError; 

			PlayGameServices.Initialize(false, true, 7);
		}

		HdDebug.Log("DDD: initializeGooglePlayGameServicesSocialFeatures() - end");
	}
	
	public void CheckForSaveFile()
	{
		// Decides where the profile comes from while Bootup_Root waits, with _allowLocalSave kept
		// false during the check. If signed in with no local file, a cloud load starts and a cloud
		// callback completes the check. With a local file, or when not signed in, the check
		// completes here. A missing app folder is created before the cloud load.
		HdDebug.Log ("DDD: CheckForSaveFile -> Start -> " + _saveFile);
		HdDebug.Log("DDD: CheckForSaveFile -> Logged in -> " + PlayGameServices.IsSignedIn);

		Bootup_Root._isSaveFileCheckRunning = true;
		_allowLocalSave = false;

		if (PlayGameServices.IsSignedIn)
		{
			if (Directory.Exists (OutputFile.getAppRoot()))
			{
				HdDebug.Log ("DDD: Found -> " + OutputFile.getAppRoot());
				if (!File.Exists (_saveFile))
				{
					HdDebug.Log ("DDD: Save file not found. Loading from the cloud.");
					// Completion moves to the cloud callbacks, which set _saveFileCheckDone and
					// _allowLocalSave.
					PlayGameServices.LoadFromCloud();
				}
				else
				{
					HdDebug.Log ("DDD: Save file found. -> " + _saveFile);
					Bootup_Root._saveFileCheckDone = true;
					_allowLocalSave = true;
					HdDebug.Log ("DDD: Bootup_Root._saveFileCheckDone -> "+Bootup_Root._saveFileCheckDone);
				}
			}
			else
			{
				HdDebug.Log ("DDD: Not Found -> " + OutputFile.getAppRoot());
				Directory.CreateDirectory (OutputFile.getAppRoot());

				if (PlayGameServices.IsSignedIn)
				{
					PlayGameServices.LoadFromCloud();
				}
				else
				{
					HdDebug.Log ("DDD: Not signed into Google+. Game will create a new save file.");
					Bootup_Root._saveFileCheckDone = true;
					_allowLocalSave = true;
				}
			}
		}
		else
		{
			Bootup_Root._saveFileCheckDone = true;
			_allowLocalSave = true;
		}
	}

	private IEnumerator WaitingForGpgsInitTimeout()
	{
		// Clears m_waitingForGpgsInit after five seconds if no GPGS callback has done so.
		HdDebug.Log("DDD: WaitingForGpgsInitTimeout() - begin");
		yield return new WaitForSeconds(WAITING_FOR_GPGS_INIT_TIMEOUT_INTERVAL);

		// Timeout
		if (m_waitingForGpgsInit)
		{
			m_waitingForGpgsInit = false;
			HdDebug.Log("DDD: WaitingForGpgsInitTimeout() - m_waitingForGpgsInit = " + m_waitingForGpgsInit);
		}
	}

	/** Handler invoked on a successful load of cloud data.
		i.e the data at that key existed in the cloud.
		It may or may not have any data, depending on if it was saved before.
	*/
	void onCloudLoadSuccess(object sender, CloudDataLoadedEventArgs args) 
	{
		HdDebug.Log("DDD: onCloudLoadSuccess");
		// Keeps the bytes so a later popup answer can restore them.
		_cloudSave = args.GetRawSaveData();
		// Before the game has loaded, the cloud bytes are written straight to the save file. After
		// loading, the user is asked first: an empty descriptor means no valid save, an older
		// cloud save asks for confirmation, and anything else offers a restart.
		if(_loaded)
		{
			HdDebug.Log("DDD: _cloudSave size = " + _cloudSave.Length);
			if(string.IsNullOrEmpty(args.GetDescriptor()))
			{
				HdDebug.Log("DDD: No valid Cloud save found.");
				AJavaTools.UI.ShowAlert(AJavaTools.UI.GetString("attention"), "No valid save was found.", LocaleManager.GetString("gameeventmessageokbutton"));
			}
			else
			if(isCloudSaveOlderThanLocalSave(args.GetDescriptor()))
			{
				HdDebug.Log("DDD: Cloud save is older than local save.");
				AJavaTools.UI.ShowAlert(this.gameObject.name, "OnCloudLoadGameResetPopup", AJavaTools.UI.GetString("attention"), "Pressing \"OK\" will replace "+_localText+" save with the "+_cloudText+" save and restart the game.",LocaleManager.GetString("gameeventmessageokbutton"), AJavaTools.UI.GetString("exit_prompt_button_cancel"), string.Empty);
			}
			else
			{
				AJavaTools.UI.ShowAlert(this.gameObject.name, "onGameResetPopup", AJavaTools.UI.GetString("google_Plus_Restore_Title"),AJavaTools.UI.GetString("google_Plus_Load_Complete")+"\n\n"+AJavaTools.UI.GetString("google_Plus_Restart_Game"), LocaleManager.GetString("gameeventmessageokbutton"), string.Empty, string.Empty);
			}
		}
		else
		{
			AStats.Flurry.LogEvent("EVENT_SAVEDATA_RESTORE");
			writeSaveFile(_saveFile, _cloudSave);
		}
		// Every outcome of a cloud load unblocks saving and ends the bootup wait.
		_pauseForGoogleSignIn = false;
		Bootup_Root._saveFileCheckDone = true;
		_allowLocalSave = true;
		DownloadedFromCloud = true;
		HdDebug.Log ("DDD: IsPulledFromCloud download "+DownloadedFromCloud);
	}
	
	void onCloudConflict(object sender, CloudConflictEventArgs args)
	{
		// Pauses combat, builds both descriptors and resolves for local data only when neither
		// side is ahead. For example, cloud "LV: 5, XP: 200" against local level 5 and XP 200
		// resolves locally; any difference asks the user.
		HdDebug.Log("DDD: onCloudConflict");
		CombatController combat = CombatController.Instance;		// Pause Game for combat scenes. 
		if(combat != null) { combat.PauseGame(); }
		//info contains current Cloud Data. Use it to render UI
		_cloudText = args.GetCloudData();
		_localText = "LV: "+Singleton<XpManager>.Instance.GetCurrentLevel()+", XP: "+playerProfile.CurrentXp;
		if(!isCloudSaveOlderThanLocalSave(_cloudText) && ! IsLocalSaveLowerThanCloud())
		{
			HdDebug.Log ("DDD: Same Save Data on Conflict. Resolving using local data.");
			PlayGameServices.ResolveConflict(false);
		}
		else
		{
			DefaultCloudConflictPopup();
		}
	}
	
	private void DefaultCloudConflictPopup()
	{
		// Shows both descriptors, with the cloud save on the positive button and the local save on
		// the negative one. The answer comes to onCloudLoadConflictPopup by name.
		HdDebug.Log("DDD: DefaultCloudConflictPopup()");
		AJavaTools.UI.ShowAlert(this.gameObject.name, "onCloudLoadConflictPopup", AJavaTools.UI.GetString("resolve_Using"),AJavaTools.UI.GetString("which_Save_Data_To_Use")+"\n\n"+_cloudText+"\n"+_localText, _cloudText, _localText, string.Empty);
	}
	
	private void onCloudLoadConflictPopup(string info)
	{
		// Positive chooses the cloud. With no raw bytes held, ResolveConflict(true) resolves for
		// the cloud; an older cloud save asks for confirmation first; otherwise a restart is
		// offered. Negative chooses local: a local save behind the cloud asks before pushing,
		// otherwise local wins at once and the check is marked done. Other codes do nothing.
		int code = Convert.ToInt32(info);

		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			HdDebug.Log ("DDD: onCloudLoadConflictPopup() -> Positive. Cloud Save file selected by user.");
			if(_cloudSave == null || _cloudSave.Length == 0)
			{
				PlayGameServices.ResolveConflict(true);
			}
			else
			if(isCloudSaveOlderThanLocalSave(_cloudText))
			{
				HdDebug.Log("DDD: Cloud save is older than local save.");
				AJavaTools.UI.ShowAlert(this.gameObject.name, "OnCloudLoadGameResetPopup", AJavaTools.UI.GetString("attention"), "Pressing \"OK\" will replace "+_localText+" save with the "+_cloudText+" save and restart the game.",  LocaleManager.GetString("gameeventmessageokbutton"), AJavaTools.UI.GetString("exit_prompt_button_cancel"), string.Empty);
			}
			else
			{
				AJavaTools.UI.ShowAlert(this.gameObject.name, "onGameResetPopup", AJavaTools.UI.GetString("google_Plus_Restore_Title"), AJavaTools.UI.GetString("google_Plus_Load_Complete")+"\n\n"+AJavaTools.UI.GetString("google_Plus_Restart_Game"), LocaleManager.GetString("gameeventmessageokbutton"), string.Empty, string.Empty);
			}
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEGATIVE)
		{
			HdDebug.Log ("DDD: onCloudLoadConflictPopup() -> Negative. Local Save file selected by user.");
			if(IsLocalSaveLowerThanCloud())
			{
				AJavaTools.UI.ShowAlert(this.gameObject.name, "PushLowerSaveGameToCloudPopup", AJavaTools.UI.GetString("attention"), "Pressing \"OK\" will replace "+_cloudText+" save with the "+_localText,  LocaleManager.GetString("gameeventmessageokbutton"), AJavaTools.UI.GetString("exit_prompt_button_cancel"), string.Empty);
			}
			else
			{
				HdDebug.Log("DDD: Resolving with local save data.");
				PlayGameServices.ResolveConflict(false);
			}
			_pauseForGoogleSignIn = false;
			Bootup_Root._saveFileCheckDone = true;
			_allowLocalSave = true;
		}
	}
	
	void onCloudLoadNoData(object sender, EventArgs args)
	{
		// No cloud data exists, so loading continues with local data.
		HdDebug.Log("DDD: onCloudLoadNoData");
		_pauseForGoogleSignIn = false;
		Bootup_Root._saveFileCheckDone = true;
		_allowLocalSave = true;
	}
	
	//resolved
	void onCloudLoadSuccessPostConflict(object sender, CloudDataLoadedEventArgs args)
	{
		// Runs after ResolveConflict. It keeps the resolved bytes and asks before restarting with
		// them, warning first when the cloud side is older.
		_cloudSave = args.GetRawSaveData();//post confilct resolution
		if(isCloudSaveOlderThanLocalSave(_cloudText))
		{
			HdDebug.Log("DDD: Cloud save is older than local save.");
			AJavaTools.UI.ShowAlert(this.gameObject.name, "OnCloudLoadGameResetPopup", AJavaTools.UI.GetString("attention"), "Pressing \"OK\" will replace "+_localText+" save with the "+_cloudText+" save and restart the game.",  LocaleManager.GetString("gameeventmessageokbutton"), AJavaTools.UI.GetString("exit_prompt_button_cancel"), string.Empty);
		}
		else
		{
			AJavaTools.UI.ShowAlert(this.gameObject.name, "onGameResetPopup", AJavaTools.UI.GetString("google_Plus_Restore_Title"), AJavaTools.UI.GetString("google_Plus_Load_Complete")+"\n\n"+AJavaTools.UI.GetString("google_Plus_Restart_Game"),  LocaleManager.GetString("gameeventmessageokbutton"), string.Empty, string.Empty);
		}
	}
	
	
	void onGameResetPopup(string info)
	{
		// Positive: builds where IsBuildAmazon is true fetch server data first. Non-empty data
		// sets _needGameReset, writes the save file while keeping local saves blocked, requests a
		// backup restore and relaunches. Empty data only shows an alert. Negative only re-enables
		// local saves.
		int code = Convert.ToInt32(info);
		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			HdDebug.Log ("DDD: onGameResetPopup() -> Positive.");
			if (AJavaTools.Properties.IsBuildAmazon())
			{
				_cloudSave = Amazon.GetServerData();
			}

			if (_cloudSave.Length > 0)
			{
				_needGameReset = true;
				AStats.Flurry.LogEvent ("EVENT_SAVEDATA_RESTORE");
				
				writeSaveFile (_saveFile, _cloudSave);

				AJavaTools.Backup.RequestRestore();
				HdDebug.Log ("DDD: Resetting Game.");

				AJavaTools.Util.RelaunchGame(2500);
			}
			else
			{
				HdDebug.Error("DDD: File size is "+_cloudSave.Length+" bytes. Not restoring cloud save.");
				AJavaTools.UI.ShowAlert(AJavaTools.UI.GetString("attention"), "No valid save was found.", LocaleManager.GetString("gameeventmessageokbutton"));
			}
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEGATIVE)
		{
			HdDebug.Log ("DDD: onGameResetPopup() -> Negative");

			_allowLocalSave = true;
		}
		_pauseForGoogleSignIn = false;
	}
	
	
	private void OnCloudLoadGameResetPopup(string info)
	{
		// Same restore as onGameResetPopup, but declining returns to the conflict choice. Both
		// answers end by re-enabling local saves and clearing the sign-in pause.
		int code = Convert.ToInt32(info);
		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			HdDebug.Log ("DDD: OnCloudLoadGameResetPopup() -> Positive.");
			if (AJavaTools.Properties.IsBuildAmazon())
			{
				_cloudSave = Amazon.GetServerData();
			}
			
			if (_cloudSave.Length > 0)
			{
				_needGameReset = true;
				AStats.Flurry.LogEvent ("EVENT_SAVEDATA_RESTORE");

				writeSaveFile (_saveFile, _cloudSave);

				AJavaTools.Backup.RequestRestore();
				HdDebug.Log ("DDD: Resetting Game.");

				AJavaTools.Util.RelaunchGame(2500);
			}
			else
			{
				HdDebug.Error("DDD: File size is "+_cloudSave.Length+" bytes. Not restoring cloud save.");
				AJavaTools.UI.ShowAlert(AJavaTools.UI.GetString("attention"), "No valid save was found.", LocaleManager.GetString("gameeventmessageokbutton"));
			}
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEGATIVE)
		{
			HdDebug.Log ("DDD: OnCloudLoadGameResetPopup() -> Negative");
			DefaultCloudConflictPopup();
		}
		
		_allowLocalSave = true;
		_pauseForGoogleSignIn = false;
	}
	
	private void PushLowerSaveGameToCloudPopup(string info)
	{
		// Positive keeps the local save as the winner when IsBuildAmazon is false and does nothing
		// otherwise. Negative returns to the conflict choice.
		int code = Convert.ToInt32(info);
		if (code == (int)AndroidUtils.ButtonCodes.BUTTON_POSITIVE)
		{
			HdDebug.Log ("DDD: PushLowerSaveGameToCloudPopup() -> Positive.");
			if (AJavaTools.Properties.IsBuildAmazon())
			{
			}
			else
			{
				PlayGameServices.ResolveConflict(false);
			}
		}
		else if (code == (int)AndroidUtils.ButtonCodes.BUTTON_NEGATIVE)
		{
			HdDebug.Log ("DDD: PushLowerSaveGameToCloudPopup() -> Negative");
			DefaultCloudConflictPopup();
		}
		
		_allowLocalSave = true;
		_pauseForGoogleSignIn = false;
	}

	
	void onCloudLoadNetworkError(object sender, EventArgs args)
	{
		// Alerts the user and lets play continue with local saves.
		AJavaTools.UI.ShowAlert(AJavaTools.UI.GetString("attention"), AJavaTools.UI.GetString("connection_Lost_On_Load"), LocaleManager.GetString("gameeventmessageokbutton"));
		_allowLocalSave = true;
		_pauseForGoogleSignIn = false;
	}

	/// Handles the GPGS callback for successful sign-in. (only for google builds)
	private void onGPGS_SignInSuccess(object sender, EventArgs args)
	{
		// Without a network nothing is loaded. When online, a running game pushes achievement
		// progress and a booting game checks its save file. The waiting flag clears either way.
		HdDebug.Log ("DDD: onGPGS_SignInSuccess()");
		
		if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (_loaded)
			{
				UpdateGoogleAchievementsFromSaveData();
			}
			else
			{
				CheckForSaveFile();
			}
		}
		
		_allowLocalSave = true;
		m_waitingForGpgsInit = false;
	}

	/** connection to Google Play Game Services failed! */
	private void onGPGS_ConnectionToPGSFailed(object sender, EventArgs args)
	{
		// Alerts the user, then unblocks local saving and the sign-in pause.
		UnityEngine.Debug.Log ("onGPGS_ConnectionToPGSFailed");
		AJavaTools.UI.ShowAlert(AJavaTools.UI.GetString("attention"), AJavaTools.UI.GetString("gamehelper_sign_in_failed"), LocaleManager.GetString("gameeventmessageokbutton"));
		_allowLocalSave = true;
		_pauseForGoogleSignIn = false;
	}
	
	/** Google Play Game Services disconnected from connection!*/
	void onDisconnectedFromPGS(object sender, EventArgs args)
	{
		// Unblocks saving and the sign-in wait and resets the displayed player name.
		HdDebug.Log("DDD: GPGS Disconnected.");
		_allowLocalSave = true;
		_pauseForGoogleSignIn = false;
		m_waitingForGpgsInit = false;
		_playerName = "Loading...";
	}

	/** Google Play Game Services login failed - e.g. user canceled log-in or network error.*/
	void onGPGSLoginFailed(object sender, EventArgs args)
	{
		HdDebug.Log("DDD: onGPGSLoginFailed.");
		_pauseForGoogleSignIn = false;
		m_waitingForGpgsInit = false;
		_allowLocalSave = true;
	}

	public void performAutoSave()
	{
		// Sends the save file with a "LV: n, XP: m" descriptor, such as "LV: 12, XP: 3400", to
		// GPGS when signed in there, otherwise to Amazon when signed in there. The comparison
		// methods parse this same format.
		HdDebug.Log ("DDD: Saving to cloud -> " + _saveFile);
		if (PlayGameServices.IsSignedIn)
		{
			string descriptor = "LV: "+Singleton<XpManager>.Instance.GetCurrentLevel()+", XP: "+playerProfile.CurrentXp;
			HdDebug.Log ("DDD: Save Descriptor -> "+descriptor);
			PlayGameServices.SaveToCloud(descriptor, readSaveFile(_saveFile));
		}
		else if (Amazon.IsSignedIn())
		{
			string descriptor = "LV: "+Singleton<XpManager>.Instance.GetCurrentLevel()+", XP: "+playerProfile.CurrentXp;
			HdDebug.Log("DDD: Amazon Sync called. Descriptor = "+descriptor);
			Amazon.Sync(descriptor, readSaveFile(_saveFile));
		}
		else
		{
			HdDebug.Log("DDD: Not signed in.");
		}
	}
		
	/// Reads the selected save file.
	public byte[] readSaveFile(string path)
	{
		// Reads the whole file in one call, with its length cast to Int32. Any failure is logged
		// and yields null.
		HdDebug.Log("DDD: readSaveFile ("+path+")");
		
		byte[] data;
		try
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					data = br.ReadBytes((Int32)fs.Length);
				}
			}
			
			HdDebug.Log("DDD: readSaveFile -> returning size "+data.Length);
			return data;
		}
		catch(Exception e)
		{
			HdDebug.Error("DDD: Failed to read save file. "+e);
			return null;
		}
	}

	public void writeSaveFile(string path, byte[] data)
	{
		// Blocks local saves during the write, and FileMode.Create replaces any older file. Write
		// failures are logged, not rethrown.
		_allowLocalSave = false;
		try
		{
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter bw = new BinaryWriter(fs))
				{
					bw.Write(data);
				}
			}
			HdDebug.Log("DDD: write to "+path+" "+data.Length+" bytes.");
		}
		catch(Exception e)
		{
			HdDebug.Error("DDD: Failed to write to save file at "+path+" -> "+e);
		}

		// Once a restore has set _needGameReset, local saves stay blocked until the relaunch.
		if(!_needGameReset)
		{
			_allowLocalSave = true;
			HdDebug.Log("DDD: WriteSaveFile Complete. Allow Local Save = "+_allowLocalSave);
		}
	}
	
	// Compares the local save level and XP with the cloud save level and XP.
	public bool isCloudSaveOlderThanLocalSave(string _cloudDescriptor)
	{
		// Parses "LV: n, XP: m": IndexOf("XP") + 4 skips "XP: ", and cutting at the comma then
		// removing "LV: " leaves the level. For "LV: 12, XP: 3400" this gives cloudXP 3400 and
		// cloudLevel 12. Levels decide first, and XP decides only on a tie. Empty input returns
		// false, and any other format makes the parsing throw.
		if(String.IsNullOrEmpty(_cloudDescriptor))
		{
			HdDebug.Log("DDD: Descriptor is empty. No cloud save file available for comparing.");
			return false;
		}

		HdDebug.Log("DDD: Checking if Cloud Save is older than the local save. -> " + _cloudDescriptor);

		int cloudXP = Int32.Parse(_cloudDescriptor.Substring(_cloudDescriptor.IndexOf("XP") + 4));
		int cloudLevel = Int32.Parse(_cloudDescriptor.Remove(_cloudDescriptor.IndexOf(',')).Replace("LV: ", string.Empty));

		HdDebug.Log ("DDD: Cloud LV = " +cloudLevel+", Cloud XP = "+cloudXP);

		if(cloudLevel < Singleton<XpManager>.Instance.GetCurrentLevel())
		{
			HdDebug.Log ("DDD: Cloud LV: "+cloudLevel+" is less than the Local LV: "+Singleton<XpManager>.Instance.GetCurrentLevel());
			return true;
		}
		else if(cloudLevel == Singleton<XpManager>.Instance.GetCurrentLevel())
		{
			if(cloudXP < playerProfile.CurrentXp)
			{
				HdDebug.Log ("DDD: Cloud XP: "+cloudXP+" is less than the Local XP: "+playerProfile.CurrentXp );
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsLocalSaveLowerThanCloud()
	{
		// Mirror of isCloudSaveOlderThanLocalSave, applied to _cloudText. For example, local level
		// 12 with XP 3000 against "LV: 12, XP: 3400" returns true. When both methods return false,
		// the saves are equal.
		if(String.IsNullOrEmpty(_cloudText))
		{
			HdDebug.Log("DDD: Descriptor is empty. No cloud save file available for comparing.");
			return false;
		}
		
		HdDebug.Log("DDD: Checking if Local Save is older than the Cloud save. -> " + _cloudText);
		
		int cloudXP = Int32.Parse(_cloudText.Substring(_cloudText.IndexOf("XP") + 4));
		int cloudLevel = Int32.Parse(_cloudText.Remove(_cloudText.IndexOf(',')).Replace("LV: ", string.Empty));
		
		HdDebug.Log ("DDD: Cloud LV = " +cloudLevel+", Cloud XP = "+cloudXP);
		
		if(Singleton<XpManager>.Instance.GetCurrentLevel() < cloudLevel)
		{
			HdDebug.Log ("DDD: Local LV: "+Singleton<XpManager>.Instance.GetCurrentLevel()+" is less than Cloud LV: "+cloudLevel);
			return true;
		}
		else if(Singleton<XpManager>.Instance.GetCurrentLevel() == cloudLevel)
		{
			if(playerProfile.CurrentXp < cloudXP)
			{
				HdDebug.Log ("DDD: Cloud XP: "+cloudXP+" is less than the Local XP: "+playerProfile.CurrentXp );
				return true;
			}
		}
		
		return false;
	}
		
	private void AndroidWriteCloudDataToLocal(byte[] cloudSaveData)
	{
		// During boot, non-empty cloud data is written and the check is marked done, while empty
		// data leaves those flags unchanged; the conflict wait clears in both cases. After boot, a
		// restart is offered instead.
		UnityEngine.Debug.Log ("AndroidWriteCloudDataToLocal -> Start");
		if(!_loaded)
		{
			if (cloudSaveData != null && cloudSaveData.Length > 0)
			{	
				AJavaTools.Backup.RequestRestore();
				AStats.Flurry.LogEvent ("EVENT_SAVEDATA_RESTORE");
				writeSaveFile (_saveFile, cloudSaveData);
				HdDebug.Log("DDD: Wrote save file to local. Size: " + cloudSaveData.Length);
				Bootup_Root._saveFileCheckDone = true;
				_allowLocalSave = true;
			}
			HdDebug.Log("DDD: Still in loading process. Continuing game load.");
			m_waitingForConflictResolution = false;
		}
		else
		{
			HdDebug.Log("DDD: Calling Game Reset Popup.");
			AJavaTools.UI.ShowAlert(this.gameObject.name, "onGameResetPopup", AJavaTools.UI.GetString("google_Plus_Restore_Title"), AJavaTools.UI.GetString("google_Plus_Load_Complete")+"\n\n"+AJavaTools.UI.GetString("google_Plus_Restart_Game"), LocaleManager.GetString("gameeventmessageokbutton"), string.Empty, string.Empty);
		}		
	}

	private void SetScreenSize()
	{
		// The virtual height is 640 times the quality factor, which is screen height / 640. For
		// example, a 1080-high screen gives 1.6875, a height of 1080 and the device width. Two
		// matched models get a fixed factor and 960x640 scaled by it, so factor 2 gives 1920x1280;
		// the third matched model does the same only with the named GPU.
		_qualityFactor = (float)AJavaTools.DeviceInfo.GetScreenHeight() / 640;
		HdDebug.Log("DDD: _qualityFactor = " + _qualityFactor + " -> " + AJavaTools.DeviceInfo.GetScreenHeight() + " / 640.0");

		switch (UnityEngine.SystemInfo.deviceModel)
		{
			case "samsung Nexus 10":
				HdDebug.Log("DDD: Nexus 10 found. Custom Screen Size.");
				_qualityFactor = 2;
				_screenHeight = (int)(640*_qualityFactor);
				_screenWidth = (int)(960*_qualityFactor);
				break;
			case "Motorola Xoom":
				HdDebug.Log("DDD: Motorola Xoom found. Custom Screen Size.");
				_qualityFactor = 1;
				_screenHeight = (int)(640*_qualityFactor);
				_screenWidth = (int)(960*_qualityFactor);
				break;
			case "asus Nexus 7":
				if (SystemInfo.graphicsDeviceName.Equals("NVIDIA Tegra 3"))							// Nexus 7 - 1st Generation
				{
					HdDebug.Log("DDD: Nexus 7 (1st Gen) found. Custom Screen Size.");
					_qualityFactor = 1;
					_screenHeight = (int)(640*_qualityFactor);
					_screenWidth = (int)(960*_qualityFactor);
				}
				else									// Nexus 2nd Generation
				{
					_screenHeight = (int)(640*_qualityFactor);			
					_screenWidth = AJavaTools.DeviceInfo.GetScreenWidth();
				}
				break;
			default:
				_screenHeight = (int)(640*_qualityFactor);					
				_screenWidth = AJavaTools.DeviceInfo.GetScreenWidth();
				break;
		}
		// Catch for 4:3 aspect ratio devices.
		if (AJavaTools.DeviceInfo.GetScreenWidth() == 1024 && AJavaTools.DeviceInfo.GetScreenHeight() == 768)
		{
			_screenWidth = 1024;
			_screenHeight = 768;
			_qualityFactor = 1.0f;
		}
	
		// Catch for devices with a smaller screen size than the optimal screen size. Must be placed after other custom handles.
		if (AJavaTools.DeviceInfo.GetScreenWidth() < 960)
		{
			HdDebug.Log("DDD: Device with smaller screen found.");
			_screenHeight =  (int)(640*_qualityFactor);							
			_screenWidth = AJavaTools.DeviceInfo.GetScreenWidth();
		}

		// Both the fullscreen window resolution and the rendering resolution are set to the chosen
		// virtual size.
		UnityEngine.Screen.SetResolution(_screenWidth, _screenHeight, true);
		UnityEngine.Display.main.SetRenderingResolution(_screenWidth, _screenHeight);
	}
	
	public bool ManualScreenSizeNeeded()
	{
		// Repeats the model list in SetScreenSize and returns true for the fixed-size models,
		// unless the screen is narrower than 960.
		bool b = false;
		// Determine whether or not the device matches the list of devices that need a custom screen size override.
		switch (UnityEngine.SystemInfo.deviceModel)
		{
		case "asus Nexus 7":
		{
			if (SystemInfo.graphicsDeviceName.Equals("NVIDIA Tegra 3"))							// Nexus 7 - 1st Generation
			{
				b = true;
			}
			break;
		}
		case "samsung Nexus 10":
		case "Motorola Xoom":
		{
			b = true;
			break;
		}
		default:
			break;
		}
		
		// Catch for devices with a smaller screen size than the optimal screen size. Must be placed after other custom handles.
		if (AJavaTools.DeviceInfo.GetScreenWidth() < 960)
		{
			b = false;
		}
		return b;
	}

	public void UpdateGoogleAchievementsFromSaveData()
	{
		// Pushes every challenge's percentage as achievement progress, only when IsBuildAmazon is
		// false and GPGS is signed in.
		if(!AJavaTools.Properties.IsBuildAmazon() && PlayGameServices.IsSignedIn)
		{
			foreach (HdAchievementRunTimeData achievement in playerProfile.ChallengeSystem.AllChallenges)
			{
				PlayGameServices.UpdateProgress(achievement.GetData().AchievementName, achievement.GoogleAchievementPercentage);
				HdDebug.Log ("DDD: Achievement Updated -> "+achievement.GetData().AchievementName+" = "+achievement.GoogleAchievementPercentage+"%");
			}
			
			HdDebug.Log ("DDD: Achievements Updated from Save Data.");
		}
		else
		{
			HdDebug.Log ("DDD: Achievements not updated.");
		}
	}
	
	// Sets a temporary reward popup in place of the SponsorPay/VideoAds premium currency reward popup. 
	public void ShowRewardReceivedPrompt(int total, bool hc)
	{			
		// The total fills the localized text: hard currency uses the video reward text and soft
		// currency the silver one. OK removes the popup through OnPopupOk.
		PopUpTwoButton popup = Instance.PopUpUIManager.InitializePopUpOkButton();
		popup.SetDelegates(OnPopupOk, null, null, null);
		popup.SetTitle(LocaleManager.GetString("video_ads_reward_title"));
		
		string message = string.Empty;
		
		if (hc)
		{
			message = string.Format(LocaleManager.GetString("video_ads_reward_text"), total);
		}
		else
		{
			message = string.Format(LocaleManager.GetString("video_ads_reward_text_silver"), total);
		}
		
		popup.SetUserText(message);
	}
}
