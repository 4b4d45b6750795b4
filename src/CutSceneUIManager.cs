/*
 * Shows one cut scene at a time. ShowCutScene instantiates the cut scene root prefab under the
 * center UI anchor, initializes its CutSceneUI, hides the top bar and the TOS displays, and starts
 * the camera path. HideCutScene destroys the root and restores those displays; the CutSceneUI
 * calls it itself when the sequence ends or is skipped. mShowingCutScene blocks a second
 * ShowCutScene until then.
 */
using UnityEngine;

public class CutSceneUIManager : BasicUIManager
{
	GameObject mCutSceneUIPrefab = null;

	private CutSceneUI mCutSceneUI = null;

	private bool mShowingCutScene = false;
	/// <summary>
	/// Decides whether HideCutScene shows the top bar and the world map TOS again. The
	/// PopUpUIManager TOS is restored either way.
	/// </summary>
	private bool mShowUIAfterCutScene = true;

	public void Initialize()
	{
	
	}
	
	public void ShowCutScene(string cutSceneId, bool showUIAfterCutScene)
	{
		if (!mShowingCutScene)
		{
			Load();
			SetupCutSceneUI(cutSceneId);
			
			mShowingCutScene = true;
            if(Main.Instance.CurrentGameMode != null && Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
            {
                FrontEndWorldMap mode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                if(mode != null && mode.WorldMapUIManager != null)
                {
                    mode.WorldMapUIManager.SetVisibilityOfTOS(false);
                }
            }

            if (Main.Instance.UITopBar != null)
			    Main.Instance.UITopBar.Visible = false;
			
			// hide the persistent TOS if shown
            if (Main.Instance.PopUpUIManager != null)
                Main.Instance.PopUpUIManager.SetVisibilityOfTOS(false);

			// play the cameras cutscene
			this.StartCutSceneCameraBehaviour();			
		}
		// Set even when a scene is already showing, so a second call changes what happens when the
		// running scene ends.
		this.mShowUIAfterCutScene = showUIAfterCutScene;
	}

	public void HideCutScene()
	{
		// Unload destroys the CutSceneUI object and clears the flag, so a new ShowCutScene is
		// accepted afterwards.
		Unload();
		
		mShowingCutScene = false;

		DestroyStack();

		if (this.mShowUIAfterCutScene)
		{
			// show the persistent TOS again
            if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
            {
                FrontEndWorldMap mode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                if (mode != null && mode.WorldMapUIManager != null)
                {
                    mode.WorldMapUIManager.SetVisibilityOfTOS(true);
                }
            }
            Main.Instance.UITopBar.Visible = true;
		}

        // show the persistent TOS again
        if (Main.Instance.PopUpUIManager != null)
            Main.Instance.PopUpUIManager.SetVisibilityOfTOS(true);

	}
	
	public CutSceneUI CutSceneUserInterface
	{
        get { return this.mCutSceneUI;  }
    }

    public bool IsShowing
    {
        get { return this.mShowingCutScene; }
    }

    #region **PRIVATE FUNCTIONS**

    /// <summary>
    /// Turns on the loaded scene's environment and, when it has a front-end camera object, runs the
    /// camera path with the field of view from the main_camera_pan_fOV setting.
    /// </summary>
    private void StartCutSceneCameraBehaviour()
	{
		if (Main.Instance.LoadedSceneData != null)
		{
			Main.Instance.LoadedSceneData.SetStateOfEnvironment(true);
			
			if (Main.Instance.LoadedSceneData.FrontEndCameraObj != null)
			{
				float fovValue = Main.Instance.Settings.GetFloat("main_camera_pan_fOV").Value;
				Main.Instance.CameraController.StartCameraPathFreeLookBehaviour(Main.Instance.LoadedSceneData.FrontEndCameraObj, fovValue, false );
			} 
		}
	}

	private void Load()
	{
		// The prefab is cached after the first load, but every call instantiates a new root.
		if (this.mCutSceneUIPrefab == null)
		{
			this.mCutSceneUIPrefab = HdResources.Load("Core/Prefabs/Cutscene/CutSceneRoot") as GameObject;
		}
		
		if (mCutSceneUIPrefab != null)
		{
			GameObject newObj = GameObject.Instantiate(mCutSceneUIPrefab) as GameObject;

			UIAnchor center = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
			newObj.transform.parent = center.transform;

			newObj.transform.localScale = new Vector3(1,1,1);
			// The root is placed at z = -25 under the center anchor and pushed onto the base class
			// stack.
			newObj.transform.localPosition = new Vector3(0, 0, -25);
			
			mCutSceneUI = newObj.GetComponent<CutSceneUI>();
			if (mCutSceneUI == null)
			{
				HdDebug.Warning("No CutSceneUI script for the object");
			}
			
			mStack.Add(newObj);
			mTopOfStack++;
		}
		else
		{
			HdDebug.Warning ("Could not load cut scene prefab");
		}
	}
	
	private void Unload()
	{
		if (mCutSceneUI != null)
		{
			GameObject.Destroy(mCutSceneUI.gameObject);
			mCutSceneUI = null;
		}
	}
	
	private void SetupCutSceneUI(string cutSceneId)
	{
		if (mCutSceneUI != null)
		{
			mCutSceneUI.Initialize(cutSceneId, this);
		}
	}
	
	#endregion
	
}
