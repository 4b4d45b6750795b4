/*
 * Fades the screen through a full-screen NGUI texture overlay that sits in front of the UI. A fade
 * call sets the start color, stores the target and computes a per-second color change. Update
 * moves toward the target each frame, snaps to it when the remaining alpha gap is smaller than one
 * step, and then calls the finish callback once. The overlay is hidden whenever it is fully clear,
 * or idle with zero alpha.
 */
using UnityEngine;

public class HdFadeInOut : MonoBehaviour
{
	
	public enum eState
	{
		Idle,
		Fading,
	};	
	
	public delegate void FadeFinishCallback();
		
	eState mState;
	Color mCurrentScreenOverlayColor;
	Color mTargetScreenOverlayColor;
	Color mDeltaColor;
	GameObject mGameObject;
	UITexture mSprite;
	FadeFinishCallback mFadeFinishCallBack;
	
	public void FadeIn ( float duration, FadeFinishCallback callback = null )
	{
		mFadeFinishCallBack = callback;
		StartFade( new Color( 0, 0, 0, 1 ), new Color( 0, 0, 0, 0 ), duration );
	}
	
	public void FadeOut ( float duration, FadeFinishCallback callback = null )
	{
		mFadeFinishCallBack = callback;
		StartFade( new Color( 0, 0, 0, 0 ), new Color( 0, 0, 0, 1 ), duration ); 
	}
	
	public void Fade( Color startColor, Color endColor, float duration, FadeFinishCallback callback = null )
	{
		mFadeFinishCallBack = callback;
		StartFade( startColor, endColor, duration ); 
	}
		
	public void Update()
	{
		// Using unscaled time makes fades run at real-time speed even while game time is slowed.
		float timeStep = Time.unscaledDeltaTime;
		
		if( mCurrentScreenOverlayColor != mTargetScreenOverlayColor) 
		{			
			if ( mSprite != null )  mSprite.enabled = true;
				
			// Completion is decided by the remaining distance over all channels. Example: a 0.5 s fade-in changes alpha by -2
			// per second, which is about 0.033 per frame at 60 fps, so the fade snaps to the
			// target when less than that remains.
			if( ((Vector4)( mCurrentScreenOverlayColor - mTargetScreenOverlayColor )).magnitude < ((Vector4)mDeltaColor).magnitude * timeStep )
			{
				mCurrentScreenOverlayColor = mTargetScreenOverlayColor;
				SetScreenOverlayColor( mCurrentScreenOverlayColor );
				mDeltaColor = new Color( 0, 0, 0, 0 );
				OnFadeComplete();
			}
			else
			{						
				SetScreenOverlayColor( mCurrentScreenOverlayColor + mDeltaColor * timeStep );
			}
		}
		else if( mState == eState.Fading )
		{	
			if ( mSprite != null )  mSprite.enabled = true;
			OnFadeComplete();
		}
		else if ( mState == eState.Idle && mCurrentScreenOverlayColor.a == 0.0f  && mSprite != null ) 
		{
				mSprite.enabled = false;
		}		
					
	}
	
	public void SetFadeFinishCallBack( FadeFinishCallback callback )
	{
		mFadeFinishCallBack = callback;
	}
				
	public void setIdle()
	{
		mState = eState.Idle;
	}
	
	public eState State { get { return mState; } }
					
	public void SetScreenOverlayColor( Color newScreenOverlayColor )
	{
		mCurrentScreenOverlayColor = newScreenOverlayColor;
		mSprite.color = newScreenOverlayColor;
		// Hiding the sprite when it is fully transparent keeps it from drawing; Update turns it on
		// again while a fade is running.
		if ( mSprite.color == Color.clear )
        {
			mSprite.enabled = false;
        }      
	}
	
	void Awake()
	{
		mState = eState.Idle;		
		// The overlay starts opaque black and equal to its target, so nothing animates until a
		// fade is requested.
		mCurrentScreenOverlayColor = new Color( 0, 0, 0, 1 );
		mTargetScreenOverlayColor = mCurrentScreenOverlayColor;
		
		CreateFadeInSprite();
	}
	
	void OnFadeComplete()
	{
		setIdle();
		
		if( mFadeFinishCallBack != null )
		{
			// The callback is cleared before it runs, so it fires only once per fade.
			FadeFinishCallback callback = mFadeFinishCallBack;
			mFadeFinishCallBack = null;
			callback();
		}
	}
	
	public void Destroy ()
	{
		if( mGameObject != null )
		{
			UnityEngine.Object.Destroy( mGameObject );
			mGameObject = null;
		}
	}
		
	void CreateFadeInSprite()
	{	
		if( mGameObject == null )
		{
			// Requires Main's center UI anchor to exist when this component wakes. Scaling the
			// object to the screen's pixel size makes it cover the whole screen.
			mGameObject = Instantiate( Resources.Load( "Core/Prefabs/Misc/FadeSprite" ) ) as GameObject;			
			mGameObject.transform.parent = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform;
			mGameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);	
			mGameObject.transform.localScale = new Vector3( Screen.width, Screen.height, 1.0f );
			
			mSprite = mGameObject.GetComponentInChildren<UITexture>();
			mSprite.color = mCurrentScreenOverlayColor;
			mSprite.enabled = false;
		}
	}
	
	void StartFade( Color oldColor, Color newColor, float fadeDuration )
	{
		SetScreenOverlayColor( oldColor );
		
		// A zero or negative duration applies the end color at once and sets the state to Idle, so
		// no callback fires.
		if( fadeDuration <= 0 )
		{			
			SetScreenOverlayColor( newColor );
			mTargetScreenOverlayColor = newColor;
			mState = eState.Idle;
		}
		else
		{ 
			mTargetScreenOverlayColor = newColor;
			// The per-second change for each channel; FadeIn and FadeOut change only alpha.
			mDeltaColor = (mTargetScreenOverlayColor-mCurrentScreenOverlayColor)/fadeDuration;
			mState = eState.Fading;
		}
	}
}
