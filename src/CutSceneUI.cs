/*
 * Builds and drives the on-screen part of a cut scene. CutSceneUIManager creates this object and
 * calls Initialize, which loads prefabs, wires the skip buttons, creates a CutSceneController and
 * starts loading the background and character textures. Update ticks the controller, which calls
 * back into ShowNarration, ShowCharacter, ShowSpeech and the Clear methods to place speech boxes
 * and characters on anchor points. The controller's Start is called only from AddBackground, while
 * its Initialized flag is set separately once character bundles finish loading, or at once when
 * bundles are not used. Skipping the whole sequence hands control back to the manager through
 * SequenceComplete, and OnDestroy releases materials and bundle handles.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutSceneUI : MonoBehaviour
{
	public UIImageButton mSkipButton;
	public UIImageButton mSkipItemButton;
	public UIImageButton mSkipItemTouch;
	public UITexture mCutSceneBackground;
	public UITexture mCutSceneBorderTop;
	public UITexture mCutSceneBorderBottom;

	public GameObject mBottomCenterAnchor;
	public GameObject mBottomLeftAnchor;
	public GameObject mBottomRightAnchor;
	public GameObject mCenterAnchor;
	public GameObject mLeftAnchor;
	public GameObject mRightAnchor;
	public GameObject mTopCenterAnchor;
	public GameObject mTopLeftAnchor;
	public GameObject mTopRightAnchor;

	private GameObject mCutSceneCharacterPrefab = null;
	private GameObject mCutSceneSpeechBoxPrefab = null;
	private Material mDefaultMaterialPrefab = null;


	private CutSceneController mCutSceneController = null;
	private CutSceneUIManager mCutSceneUIManager;

	private List<GameObject> mSequenceTextItems;
	private List<GameObject> mSequenceCharacterItems;
	private List<Material> mCharacterMaterials = new List<Material>();

	private string mCutSceneId = null;

	private BundleHandle mBundleHandle;
	private List<BundleHandle> mCutSceneCharBundleHandle;
	private int mCountOfCharactersLoaded = 0;

	/// <summary>
	/// Tracking how many cut scenes have been watched
	/// </summary>
    int mCutSceneWatched = 0;
	/// <summary>
	/// Number of WaitForInput items in the scene, counted in Initialize; it decides whether the
	/// skip-all button is shown and is reported to analytics on a skip.
	/// </summary>
	int mTotalCutScenes = 0;
    void Awake()
    {
		// Runs first so the nine local anchors sit on the screen anchors before any item is
		// attached to them.
		AdjustAnchors();
		
		// The handles are created here so that Initialize, the bundle callbacks and OnDestroy can
		// use them without null checks.
		if(this.mBundleHandle == null)
		{
			this.mBundleHandle = new BundleHandle("CutSceneBundleHandle");
		}
		if(this.mCutSceneCharBundleHandle == null)
		{
			this.mCutSceneCharBundleHandle = new List<BundleHandle>();
		}
		
		// turn off the background while we are waiting for textures to load
		if(this.mCutSceneBackground != null)
		{
			this.mCutSceneBackground.gameObject.SetActive(false);
		}
    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update ()
	{
		// The controller exists only after Initialize, so frames before that do nothing.
		if (mCutSceneController != null)
		{
			mCutSceneController.Update();
		}
	}

	void OnDestroy()
	{
		// The default material came from HdResources and is unloaded, while character materials
		// were instantiated per character and are destroyed; each bundle handle, the background
		// one and one per character item, is then released.
		if(this.mDefaultMaterialPrefab != null)
		{
			Resources.UnloadAsset(this.mDefaultMaterialPrefab);
			this.mDefaultMaterialPrefab = null;
		}
		DestroyCharacterMaterials();
		if(this.mBundleHandle != null)
		{
			this.mBundleHandle.Release();
		}
		if(this.mCutSceneCharBundleHandle != null)
		{
			foreach(BundleHandle handle in this.mCutSceneCharBundleHandle)
			{
				handle.Release();
			}
			this.mCutSceneCharBundleHandle.Clear();
		}
	}

	/// <summary>
	/// Prefabs are loaded only while their fields are null, so a second call reuses them. The
	/// controller must be created before the background step, because AddBackground calls its
	/// Start; without bundles that happens synchronously here, before Initialized is set further
	/// down.
	/// </summary>
	public void Initialize(string cutSceneId, CutSceneUIManager uiManager)
	{
		if (this.mCutSceneCharacterPrefab == null)
		{
			this.mCutSceneCharacterPrefab = HdResources.Load("Core/Prefabs/Cutscene/CutsceneCharacter") as GameObject;
		}
	
		if (this.mCutSceneSpeechBoxPrefab == null)
		{
			this.mCutSceneSpeechBoxPrefab = HdResources.Load("Core/Prefabs/Cutscene/SpeechBox") as GameObject;
		}

		if(this.mDefaultMaterialPrefab == null)
		{
			this.mDefaultMaterialPrefab = HdResources.Load("Material/Image") as Material;
		}

		if  (this.mSkipItemTouch != null)
		{
			mSkipItemTouch.SetOnReleased(HandleButtonPressEvents, "Skip_Item");
		}
		  
		if  (this.mSkipItemButton != null)
		{
			mSkipItemButton.SetOnReleased(HandleButtonPressEvents, "Skip_Item");
		}
		  
		
		CutScene scene = Main.Instance.CutSceneDataManager.GetCutSceneById(cutSceneId);  
		this.mCutSceneId = cutSceneId;
		this.mSequenceTextItems = new List<GameObject>();
		this.mSequenceCharacterItems = new List<GameObject>();
		
		this.mCutSceneUIManager = uiManager;
		this.mCutSceneController = new CutSceneController(scene, this);
		
		// show correct background based on cutscene background from datafile
		string bgFile = Main.Instance.CutSceneDataManager.GetBgById(scene.BackgroundId).FilePath;
		// With an empty background path no background is loaded, so AddBackground, and with it the
		// controller's Start, is not called from here.
		if (!string.IsNullOrEmpty(bgFile))
		{
			if(BundleManager.Instance.LoadAssetsFromBundles)
			{
				this.LoadAssetBundle(bgFile);
			}
			else
			{
				this.AddBackground(bgFile);
			}
		}

		// Example: a sequence with three WaitForInput items gives mTotalCutScenes = 3, so the
		// skip-all button is wired; with one or none it is hidden.
		foreach (CutSceneItem item in scene.Sequence.Items)
		{
            if (item.CutSceneItemType == CutSceneItem.Type.WaitForInput)
                mTotalCutScenes++;
		}
		if (mSkipButton != null)
		{
            if (mTotalCutScenes > 1)
            {
                mSkipButton.SetOnReleased(HandleButtonPressEvents, "Skip_Cut_Scenes");
            } else {
                mSkipButton.gameObject.SetActive(false);
            }
		}

		// In bundle mode Initialized is set by LoadCharacterBundles or its callback once every
		// character bundle has loaded; otherwise textures load on demand, so it is set
		// immediately.
		if(BundleManager.Instance.LoadAssetsFromBundles)
		{
			this.LoadCharacterBundles(scene);
		}
		else
		{
			this.mCutSceneController.Initialized = true;
		}
	}

	public void SequenceComplete()
	{
		// The manager's HideCutScene destroys this object, ending the sequence.
		if (this.mCutSceneUIManager != null)
		{
			this.mCutSceneUIManager.HideCutScene();
		}
	}

	/// <summary>
	/// Narration always goes on the center anchor, using the speech box prefab and the item's text
	/// settings.
	/// </summary>
	public void ShowNarration(CutSceneItem item)
	{
		GameObject newObj = Instantiate(mCutSceneSpeechBoxPrefab) as GameObject;
		mSequenceTextItems.Add(newObj);
		
		AttachToAnchorPoint(newObj, CutSceneItem.ItemAnchor.Center);
		
		UISysFontLabel label = newObj.GetComponentInChildren<UISysFontLabel>();
		if (label != null)
		{		
			label.Text = LocaleManager.GetString(item.SpeechText);
			label.MaxWidthPixels = item.Width;
			label.Alignment = item.Alignment;
			label.FontSize = item.FontSize;
			label.ForceUpdate = false;
		}
		
		// After AttachToAnchorPoint the local position is zero, so this is the item position with
		// z = -3, while characters use -4.
		Vector3 mAnchorPosition =  newObj.transform.localPosition + new Vector3(item.Position.x, item.Position.y, -3.0f);
		
		//position the character
		SpringPosition sp = newObj.GetComponent<SpringPosition>();
		// The box starts 25 units above its target, overshoots to 10 below and settles on the
		// target. Example: Position (100, 50) gives start (100, 75, -3), overshoot (100, 40, -3),
		// target (100, 50, -3).
		if (sp != null)
		{		
			newObj.transform.localPosition = mAnchorPosition + new Vector3(0.0f, 25.0f, 0.0f);
			sp.OverShootTarget = mAnchorPosition + new Vector3(0.0f, -10.0f, 0.0f);
			sp.OverShootActive = true;
			sp.strength = 3f;
			sp.OverShootStrength = 15f;
			sp.target = mAnchorPosition;
			sp.enabled = true; 
		}
		else
		{
			newObj.transform.localPosition = mAnchorPosition;
		}
	}

	/// <summary>
	/// Each call creates its own material instance from the default material, so characters never
	/// share or change the default. The instance is tracked in mCharacterMaterials and destroyed on
	/// clear or destroy.
	/// </summary>
	public void ShowCharacter(CutSceneItem item)
	{
		GameObject newObj = Instantiate(mCutSceneCharacterPrefab) as GameObject;
		mSequenceCharacterItems.Add(newObj);
		
		AttachToAnchorPoint(newObj, item.Direction);
	
		UISysFontLabel label = newObj.GetComponentInChildren<UISysFontLabel>();
		if (label != null)
		{		
			label.Text = LocaleManager.GetString(Main.Instance.CutSceneDataManager.GetCharacterById(item.Character).DisplayName);
		}
	
		// += works because AttachToAnchorPoint has just reset the local position to zero.
		newObj.transform.localPosition += new Vector3(item.Position.x, item.Position.y, -4.0f);

		string texPath = Main.Instance.CutSceneDataManager.GetCharacterById(item.Character).FilePath;
		Texture2D texture = BundleManager.Instance.LoadAsset(texPath,this.mBundleHandle,BundleJob.AssetType.Image) as Texture2D;
		Material newMat = Instantiate(this.mDefaultMaterialPrefab) as Material;
		mCharacterMaterials.Add(newMat);
		newMat.mainTexture = texture;
 
		UITexture texObj = newObj.GetComponentInChildren<UITexture>();
		texObj.material = newMat;

	}
	
	/// <summary>
	/// A speech box goes on the item's own anchor. Its pivot and slide-in direction follow that
	/// side.
	/// </summary>
	public void ShowSpeech(CutSceneItem item)
	{
		GameObject newObj = Instantiate(mCutSceneSpeechBoxPrefab) as GameObject;
		mSequenceTextItems.Add(newObj);
		AttachToAnchorPoint(newObj, item.Direction);
		
		Vector3 mAnchorPosition =  newObj.transform.localPosition + new Vector3(item.Position.x, item.Position.y, -3.0f);
		
		UISysFontLabel label = newObj.GetComponentInChildren<UISysFontLabel>();
		if (label != null)
		{		
			label.Text = LocaleManager.GetString(item.SpeechText);			
			label.MaxWidthPixels = item.Width;
			label.Alignment = item.Alignment;
			label.FontSize = item.FontSize;
			label.ForceUpdate = false;
			
			// set the correct alignement
			switch(item.Direction)
			{
				// if item is on left,  enable pivot & fonts on the left
				case CutSceneItem.ItemAnchor.Left:
					label.pivot = UIWidget.Pivot.Left;
					break;
				// if item is on right,  enable pivot & fonts on the right
				case CutSceneItem.ItemAnchor.Right:
					label.pivot = UIWidget.Pivot.Right;
					break;
			}
		}
		
		//position the character
		SpringPosition sp = newObj.GetComponent<SpringPosition>();
		if (sp != null)
		{		
			// Left boxes start 75 units further left, overshoot 20 to the right and settle; Right
			// mirrors this. Example: Left with Position (0, 0) gives start (-75, 0, -3), overshoot
			// (20, 0, -3), target (0, 0, -3). Other directions get no slide, but the spring still
			// runs.
			switch(item.Direction)
			{
				// if item is on left,  move it left 75
				case CutSceneItem.ItemAnchor.Left:
	                newObj.transform.localPosition = mAnchorPosition + new Vector3(-75.0f, 0.0f, 0.0f);
					sp.OverShootTarget = mAnchorPosition + new Vector3(20.0f, 0.0f, 0.0f);
					sp.OverShootActive = true;						
					break;
				// if item is on right,  move it right 75
				case CutSceneItem.ItemAnchor.Right:
	                newObj.transform.localPosition = mAnchorPosition + new Vector3(+75.0f, 0.0f, 0.0f);
					sp.OverShootTarget = mAnchorPosition + new Vector3(-20.0f, 0.0f, 0.0f);
					sp.OverShootActive = true;					
					break;
				// any other location, do not move it
				default:
					newObj.transform.localPosition = mAnchorPosition;
					break;
			}
			sp.strength = 3f;
			sp.OverShootStrength = 18f;	
            sp.target = mAnchorPosition;
			sp.enabled = true; 		
		}
		else
		{
			newObj.transform.localPosition = mAnchorPosition;
		}
	}

	public void ClearAllSequenceItems()
	{
		ClearSequenceTextItems();
		ClearSequenceCharacterItems();
	}

	public void ClearSequenceTextItems()
	{
		if (mSequenceTextItems != null)
		{	
			foreach (GameObject obj in mSequenceTextItems)
			{
				Destroy(obj);
			}
			mSequenceTextItems.Clear();
		}
	}
	
	public void ClearSequenceCharacterItems()
	{
		if (mSequenceCharacterItems != null)
		{	
			foreach (GameObject obj in mSequenceCharacterItems)
			{
				Destroy(obj);
			}
			mSequenceCharacterItems.Clear();
		}
		// Character materials belong only to the character objects just destroyed, so they are
		// freed with them.
		DestroyCharacterMaterials();
	}

	private void DestroyCharacterMaterials()
	{
		// Null entries are skipped, and the list is emptied so a later call, such as the one in
		// OnDestroy, does nothing more.
		foreach (Material mat in mCharacterMaterials)
		{
			if (mat != null)
			{
				Destroy(mat);
			}
		}
		mCharacterMaterials.Clear();
	}
	
	#region PRIVATE Functions

	
	//-- NEW Asset-Bundle 
	private void LoadCharacterBundles(CutScene scene)
	{
		// Each sequence item with a character gets its own handle and load request, even when the
		// same character appears again. A character named three times therefore means three loads
		// and three callbacks.
		this.mCountOfCharactersLoaded = 0;
		
		foreach (CutSceneItem item in scene.Sequence.Items)
		{
			if(!string.IsNullOrEmpty(item.Character))
			{
				string texPath = Main.Instance.CutSceneDataManager.GetCharacterById(item.Character).FilePath;
				if (!string.IsNullOrEmpty(texPath))
				{
					string bundleName = BundleManager.Instance.GetOwningBundle(texPath);
					// Paths with no owning bundle get no handle and are not counted toward
					// completion.
					if (bundleName != null)
					{
						BundleHandle tempHandle = new BundleHandle(texPath);
						this.mCutSceneCharBundleHandle.Add(tempHandle);
						BundleManager.Instance.LoadBundleAsync(bundleName, this.OnCutSceneCharBundleLoaded,tempHandle,BundleJob.AssetType.Image);
					}
				}
				else
				{
					HdDebug.Log("No file path defined for the character in Cut Scene Data");
				}
			}
		}
		// When no item needed a bundle, no callback will ever arrive, so the controller is marked
		// ready here.
		if (this.mCutSceneCharBundleHandle.Count == 0)
		{
			this.mCutSceneController.Initialized = true;
		}
	}
	/// <summary>
	/// Counts finished loads. Example: with two handles, the second callback makes the count 2
	/// &gt;= 2 and marks the controller ready.
	/// </summary>
	private void OnCutSceneCharBundleLoaded(string bundleName)
	{
		this.mCountOfCharactersLoaded++;
		HdDebug.Log("CutScene Bundle Loaded : "+bundleName);
		
		if(this.mCountOfCharactersLoaded >= this.mCutSceneCharBundleHandle.Count)
		{
			this.mCutSceneController.Initialized = true;
			HdDebug.Log ("Total CutScene Bundles Loaded = "+this.mCountOfCharactersLoaded);
		}
	}
	//-- standard load file
	private void LoadAssetBundle(string file)
	{
		// If the background path has no owning bundle nothing is loaded, so AddBackground is not
		// reached in bundle mode.
		string bundleName = BundleManager.Instance.GetOwningBundle(file);
		if (bundleName != null)
		{
			BundleManager.Instance.LoadBundleAsync(bundleName, this.OnCutSceneBundleLoaded,this.mBundleHandle,BundleJob.AssetType.Image);
		}
	}
	/// <summary>
	/// The callback gets only a bundle name, so the background path is found again through the
	/// stored cut scene id.
	/// </summary>
	private void OnCutSceneBundleLoaded(string bundleName)
	{
		CutScene scene = Main.Instance.CutSceneDataManager.GetCutSceneById(this.mCutSceneId);  
		
		string bgFile = Main.Instance.CutSceneDataManager.GetBgById(scene.BackgroundId).FilePath;
		
		this.AddBackground(bgFile);
	}
	
	private void SkipItem()
	{
		if (mCutSceneController != null)
			mCutSceneController.SkipItem();
	}

    /// <summary>
    /// Only the skip-all message is forwarded, and other messages are ignored.
    /// </summary>
    public void ProcessAndroidButton(UIImageButton button, string msg)
    {
        switch (msg)
        {
                // Cut Scene Skip Button
            case "Skip_Cut_Scenes":
                HandleButtonPressEvents(button, msg);
                break;
            default:
                break;
        }
    }

	private void HandleButtonPressEvents(UIImageButton button, string msg)
	{
		// Every button message plays the click sound first, including unknown ones.
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		switch (msg)
		{
		// Cut Scene Skip Button
		case "Skip_Cut_Scenes":
                // Destroy in Unity takes effect at the end of the frame, so the analytics call
                // below can still read this object's fields after the sequence is hidden.
                SequenceComplete();
                AnalyticsEvents.SkippedCutScene(mCutSceneId, mCutSceneWatched, mTotalCutScenes);
				break;
		// Cut Scene Skip Item button
		case "Skip_Item":
			SkipItem();
            // Counts item skips, and this count is what analytics reports as watched.
            mCutSceneWatched++;
			break;
		
		default:
			break;
		}
	}

	/// <summary>
	/// Loads the background and border textures through mBundleHandle and then starts the
	/// controller. Whether called directly from Initialize or from the bundle callback, this is the
	/// only place Start is called.
	/// </summary>
	private void AddBackground(string bgPath)
	{
		if(this.mCutSceneBackground != null)
		{
			Texture2D bg = BundleManager.Instance.LoadAsset(bgPath,this.mBundleHandle,BundleJob.AssetType.Image) as Texture2D;
			this.mCutSceneBackground.material.mainTexture = bg;
			
			// turn on background once texture is loaded
			this.mCutSceneBackground.gameObject.SetActive(true);
		}
		
		// Borders are textured only when both strips exist, and both strips share one texture.
		if (this.mCutSceneBorderBottom != null && this.mCutSceneBorderTop != null)
		{
			string borderTex = Main.Instance.CutSceneDataManager.GetBorderPath();
			Texture2D border = BundleManager.Instance.LoadAsset(borderTex,this.mBundleHandle,BundleJob.AssetType.Image) as Texture2D;
			this.mCutSceneBorderTop.material.mainTexture =  border;
			this.mCutSceneBorderBottom.material.mainTexture =  border;
		}
		
		this.mCutSceneController.Start();
	}
	
	private void AttachToAnchorPoint(GameObject obj, CutSceneItem.ItemAnchor anchorPoint)
	{
		// Unknown anchor values fall back to the center anchor.
		switch (anchorPoint)
		{
		case CutSceneItem.ItemAnchor.Left:
			obj.transform.parent = mLeftAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.Right:
			obj.transform.parent = mRightAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.Center:
			obj.transform.parent = mCenterAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.Top:
			obj.transform.parent = mTopCenterAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.Bottom:
			obj.transform.parent = mBottomCenterAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.TopRight:
			obj.transform.parent = mTopRightAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.TopLeft:
			obj.transform.parent = mTopLeftAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.BottomRight:
			obj.transform.parent = mBottomRightAnchor.transform;
			break;
		case CutSceneItem.ItemAnchor.BottomLeft:
			obj.transform.parent = mBottomLeftAnchor.transform;
			break;
		default:
			obj.transform.parent = mCenterAnchor.transform;
			break;
		}
		
		// The local transform is reset so callers can add their offset to a zero position.
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Parents this object to the global center UI anchor, then moves each of its nine child
	/// anchors to the world position of the matching global UIAnchor, so items placed on them
	/// follow the screen edges.
	/// </summary>
	private void AdjustAnchors()
	{
		UIAnchor bottom = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		UIAnchor bottomLeft = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
		UIAnchor bottomRight = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
		UIAnchor center = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
		UIAnchor left = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left);
		UIAnchor right = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		UIAnchor top = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		UIAnchor topLeft = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
		UIAnchor topRight = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopRight);

		gameObject.transform.parent = center.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;

		mBottomCenterAnchor.transform.position = bottom.gameObject.transform.position;
		mBottomLeftAnchor.transform.position = bottomLeft.gameObject.transform.position;
		mBottomRightAnchor.transform.position = bottomRight.gameObject.transform.position;
		mCenterAnchor.transform.position = center.gameObject.transform.position;
		mLeftAnchor.transform.position = left.gameObject.transform.position;
		mRightAnchor.transform.position = right.gameObject.transform.position;
		mTopCenterAnchor.transform.position = top.gameObject.transform.position;
		mTopLeftAnchor.transform.position = topLeft.gameObject.transform.position;
		mTopRightAnchor.transform.position = topRight.gameObject.transform.position;
		
	}
	



	
	#endregion
}
