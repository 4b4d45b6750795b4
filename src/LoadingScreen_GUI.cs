/*
 * Drives the loading-screen labels and progress bar. Update advances a dot counter every half
 * second. RefreshData, called from LoadingScreen, picks the status and flavour text according to
 * AssetValidator's state and writes it to the labels. While loading, the flavour message changes
 * to a random localized entry about every 8 seconds.
 */
using UnityEngine;

public class LoadingScreen_GUI : MonoBehaviour
{
	string mFlavourMessage;
	string mStatusMessage;
	float mTimer;
	int mDotCount = 0;
	float mDotTimer = 0;
	
	public UISysFontLabel mLoadingText;
	public UISysFontLabel mFlavourText;
	public UISprite mBackground;
	public GameObject mLeftObjects;
	public UISlider mProgressBar;
	int mFlavourStringCount;
	
	void Awake()
	{
		mStatusMessage = LocaleManager.GetString("loading");
		mFlavourMessage = LocaleManager.GetString(string.Format("loading_message_{0}", UnityEngine.Random.Range(0, mFlavourStringCount)));
		
		
		//If Italian platform -> reduce font size or hud gets overlaped by text
		if(AJavaTools.DeviceInfo.GetDeviceLanguage() == "it")
		{
			mLoadingText.FontSize = 15;
		}

		// Later flavour picks use keys loading_message_0 to loading_message_3.
		mFlavourStringCount = 4;
		mProgressBar.sliderValue = 0;
		mLoadingText.Text = string.Empty;
		mFlavourText.Text = string.Empty;
		mDotTimer = 0;
		mDotCount = 0;
				
		//Anchor left panel to left position
		mLeftObjects.transform.localPosition = new Vector3(-Singleton<HdNGui>.Instance.GetVirtualWidth()/2 + 35f, 0f, -2f);	
	
	}
	
	void OnEnable()
	{
        mProgressBar.sliderValue = 0;
		// Starting the timer at 8 makes the first loading-state RefreshData pick a new flavour
		// message right away.
		mTimer = 8;		
	}

    public void SetLoadingValue(float val)
    {
        mProgressBar.sliderValue = val;
    }
	
	public void RefreshData()
	{		
		if(Singleton<AssetValidator>.Instance.State == AssetValidator.eState.Checking)
		{
			mStatusMessage = LocaleManager.GetString("checking_updates");
			// Dots are appended to a freshly localized string, so the status shows between zero
			// and three dots according to mDotCount.
			AddDotsToStatus();
			mFlavourMessage = string.Empty;
		}
		else if(Singleton<AssetValidator>.Instance.State == AssetValidator.eState.Downloading)
		{
			mStatusMessage = LocaleManager.GetString("downloadingBundlesText");
			mFlavourMessage = Singleton<AssetValidator>.Instance.GetDownloadStatusString();
			SetUpdateText();			
		}
		else
		{
			mStatusMessage = LocaleManager.GetString("loading");
			AddDotsToStatus();
			
			// The timer advances by the frame delta, so with one call per frame the flavour
			// message changes roughly every 8 seconds.
			mTimer += Time.deltaTime;
			
			if(mTimer >= 8)
			{
				mFlavourMessage = LocaleManager.GetString(string.Format("loading_message_{0}", UnityEngine.Random.Range(0, mFlavourStringCount)));
				mTimer = 0;
			}				
		}
		SetUpdateText();
	}
	
	private void SetUpdateText()
	{	
		if(mLoadingText != null)
		{	
			mLoadingText.Text = mStatusMessage;	
			mLoadingText.ForceUpdate = false;
		}
		
		if(mFlavourText != null)
		{	
			mFlavourText.Text = mFlavourMessage;
			mFlavourText.ForceUpdate = false;
		}	

	}
	
	void Update()
	{
		mDotTimer += Time.deltaTime;
		if(mDotTimer >= 0.5f)
		{
			mDotTimer = 0;
			mDotCount++;
			// The count runs 1, 2, 3 and then wraps to 1, one step per half second; it is zero
			// only before the first step.
			if(mDotCount > 3)
			{
				mDotCount = 1;
			}
		}	
	}
	
	private void AddDotsToStatus()
	{
		for(int i=0;i<mDotCount;i++)
		{
			mStatusMessage += ".";
		}
	}
}
