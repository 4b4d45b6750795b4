/*
 * Owns the loading-screen root object and its LoadingScreen_GUI component and turns load progress
 * into a single bar value. Scene progress counts for 30% of the bar and data progress for 70%. The
 * bar value can rise but never fall while the screen is shown. The constructor creates the screen,
 * so it starts visible. Setting Visible creates or destroys it and resets all progress.
 */
using UnityEngine;

public class LoadingScreen {
    public enum DisplayMode
    {
        Simple,
        DetailedHunt,

    };
    public delegate void OnButtonPress();



    GameObject mRootGameObject;
	Transform mParentTransform;
	LoadingScreen_GUI mGUI;

    // Tracked parameters.
    DisplayMode mDisplayMode = DisplayMode.Simple;

    // Progress Tracking.
    float mSceneProgress = 0;
    float mDataProgress = 0;
    float mProgress = 0;

    public LoadingScreen()
    {
        Create();
    }

	public void SetParent(Transform parent)
	{
        mParentTransform = parent;
		// Before the root exists, the parent is only remembered; Create applies it later.
		if(mRootGameObject != null)
		{
			mRootGameObject.transform.parent = parent;
			mRootGameObject.transform.localPosition = new Vector3(0,0,-30);
			mRootGameObject.transform.localScale = Vector3.one;
		}
	}


    public void RefreshData()
    {
        mGUI.RefreshData();
    }

    public void UpdateSceneProgress(float progress)
    {
        mSceneProgress = progress * 0.3f;
        UpdateProgess();
    }

    public void UpdateDataProgress(float progress)
    {
        mDataProgress = progress * 0.7f;
        UpdateProgess();
    }

    void UpdateProgess()
    {
        if (mGUI == null)
        {
            return;
        }
        
        float progress = mSceneProgress + mDataProgress;
        // Using the current mProgress as the lower clamp bound keeps the bar from moving back. If
        // the value is 0.65 and a later sum is 0.5, it stays at 0.65. The result never exceeds 1.
        mProgress = Mathf.Clamp(progress, mProgress, 1);
        mGUI.SetLoadingValue(mProgress);
    }

    public DisplayMode Mode
    {
        get
        {
            return mDisplayMode;
        }

        set
        {
            mDisplayMode = value;
        }
    }

    public bool Visible
    {
        get 
        { 
            return (mGUI != null); 
        }
        set 
        { 
            bool isVisible = (mGUI != null);
            if (value == isVisible)
            { 
                return; 
            }
            // Progress is reset whenever visibility changes, so each new showing starts from zero.
            mProgress = 0;
            mSceneProgress = 0;
            mDataProgress = 0;
            if (value)
            {
                Create();
            }
            else
            {
                Destroy();
            }
        }
    }

    void Create()
    {
        if (mRootGameObject == null)
        {

            Main.Instance.ReportMemory(" LoadingScreen create start ");

            // An existing object named LoadingRoot is reused before the prefab is instantiated.
            mRootGameObject = GameObject.Find("LoadingRoot");    

            if (mRootGameObject == null)
            {
                mRootGameObject = (GameObject)GameObject.Instantiate(Resources.Load("Core/Prefabs/LoadingScreen/LoadingRoot"));
            }

            if (mRootGameObject != null)
            {
                if (mParentTransform != null)
                {
                    SetParent(mParentTransform);
                }
                mRootGameObject.name = "LoadingRoot";

                // The GUI is taken from the root itself, so mGUI.gameObject is the root object.
                mGUI = mRootGameObject.GetComponent<LoadingScreen_GUI>();

            }

            Main.Instance.ReportMemory(" LoadingScreen create End ");
            
        }

    }

    void Destroy()
    {

        // Destroying the GUI's object removes the root, since they are the same object.
        if(mGUI != null)
        {
            mGUI.gameObject.SetActive(false);
            GameObject.Destroy(mGUI.gameObject);
        }
        mGUI = null;
        mRootGameObject = null;

        //Clear all managed resources (resource manager registry resources)
		Singleton<ResourceManager>.Instance.ClearAll();        
    }
}
