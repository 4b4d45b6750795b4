/*
 * Holds the screen size and quality-based scale factor used to lay out the NGUI interface. It
 * finds the scene's UICamera and creates the screen fader on that camera on first use.
 */
using UnityEngine;

public class HdNGui : Singleton<HdNGui>
{
	float mDefaultWidth = 1024;
    float mDefaultHeight = 768;
	
	float mScreenWidth;
	float mScreenHeight;
	float mScaleFactor;
	
	UICamera mCamera;
	HdFadeInOut mFadeInOut;
	
	public HdNGui()
	{
	}
	
	public void Init( float screenWidth, float screenHeight)
	{
		HdDebug.Log( "DDD: HdNGui.Init( "+screenWidth+", "+screenHeight+")" );
	  	mScreenWidth  = screenWidth;
		mScreenHeight = screenHeight;
		
		// Init must run after a UICamera exists in the scene; Camera and FadeInOut depend on it.
		mCamera = GameObject.FindObjectOfType( typeof( UICamera ) ) as UICamera;
		
		mScaleFactor = 1.0f;
		
		// The scale factor comes only from Main's quality factor; the 1.0 assigned just above is
		// always overwritten.
		mScaleFactor = Main._qualityFactor;
		
		HdDebug.Log( "DDD: HdNGui.Init -> Scale Factor = "+mScaleFactor );
		AddMessage(string.Format("NGUI Scale Factor: {0}.",mScaleFactor));
	}
	
	// The virtual width is the width that the UI handled by NGUI should
	// use to position/resize etc its widgets. It that way it will
	// be able to adjust the gui to the actual screen while 
	// preserving proportions.
	public float GetVirtualWidth()
	{
		// Example: a 2048-pixel-wide screen with a scale factor of 2 gives a virtual width of
		// 1024.
		return mScreenWidth / mScaleFactor;
	}
		
	public float GetVirtualHeight()
	{
		return mScreenHeight / mScaleFactor;
	}
	
		
	~HdNGui()
	{
		
	}
		
	public float DefaultScreenWidth
	{
		get { return mDefaultWidth; }
	}
	
	public float DefaultScreenHeight
	{
		get { return mDefaultHeight; }
	}
	
	public void	Update()
	{
	
	}
		
	public float ScaleFactor
	{ 
	   get{ return mScaleFactor; }
		
	}
		
	public HdFadeInOut FadeInOut 
	{
		get 
		{
			if( mFadeInOut == null )
			{
				// Created lazily on the first access, so every caller shares the same fader.
				mFadeInOut = mCamera.gameObject.AddComponent<HdFadeInOut>();
			}

			return mFadeInOut; 
		}
	}
	
	public UICamera UICamera
	{
		get { return mCamera; }
	}
	
	public Camera Camera
	{
		get{ return mCamera.camera; }
	}
	
	static void AddMessage(string message)
	{
	}
}
