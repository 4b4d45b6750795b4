/*
 * Drives a full-screen black sprite for scene fades as a four-state machine. FadeOut raises alpha
 * from 0 to 1 over _fadeOutTime, Idle holds black, FadeIn lowers alpha back to 0 over _fadeInTime,
 * and Finished hides the sprite. Initialize must run first to create the sprite, parent it under
 * the CenterAnchor/Panel of Main's object and keep it across scene loads. The caller ticks Update
 * with a delta, and each state change is announced through EventChangeState.
 */
using UnityEngine;
using System;

public class HudFade : Singleton<HudFade> 
{
	public enum State 
	{
		FadeOut = 0,
		Idle,
		FadeIn,
		Finished
	};
	
	public float _fadeOutTime = 0.2f;
	public float _fadeInTime = 0.5f;
	public float _lifeTime = 0.5f;
	public bool _autoFadeIn = false;
	public bool AutoFadeIn{ get { return _autoFadeIn; } set { _autoFadeIn = value;} }
	
	/// <summary>
	/// Starts Finished so Update changes nothing before the first fade.
	/// </summary>
	private State 		_fadeState = State.Finished;
	public State FadeState
	{
		get { return _fadeState;}
	}
	
	private GameObject		_textureInstance;
	private UISprite		mSprite = null;
	
	private float 			_currentTime;
	private float			_stateAlpha;
	
	
	public System.Action<State> EventChangeState;
	
	public void Initialize()
	{
		_textureInstance = GameObject.Instantiate(HdResources.Load("Effects/Hud/fade_texture_scene", typeof(GameObject))) as GameObject;

		UnityEngine.Object.DontDestroyOnLoad (_textureInstance);

		mSprite = _textureInstance.GetComponent<UISprite>();
		
		GameObject centerAnchorGameObject = HdGameObjectUtils.FindChildRecursively (Main.Instance.gameObject, "CenterAnchor");
		GameObject panelGameObject = HdGameObjectUtils.FindChildRecursively (centerAnchorGameObject, "Panel");
		HdGameObjectUtils.AddChild(panelGameObject, _textureInstance );
		
		mSprite.enabled = false;
				
		// Scaled to the virtual UI width and height so the sprite covers the whole screen.
		_textureInstance.transform.localScale = new Vector3(HdNGui.Instance.GetVirtualWidth(), HdNGui.Instance.GetVirtualHeight(), 1);
		_textureInstance.transform.localPosition = new Vector3(0, 0, 0);
		
		Color newColor = Color.black;
		newColor.a = 0;
		mSprite.color = newColor;
	}
	
	public void FadeOut()
	{
		_fadeState = State.FadeOut;
		_currentTime = 0.0f;
		
		Color newColor = Color.black;
		newColor.a = 0;
		mSprite.color = newColor;
		
		// Records the alpha the ramp starts from, here 0.
		_stateAlpha = mSprite.color.a;
		
		mSprite.enabled = true;
		
		if (EventChangeState != null)
		{
			EventChangeState(_fadeState);
		}
	}
	
	public void FadeIn()
	{
		Color newColor = Color.black;
		newColor.a = 1;
		mSprite.color = newColor;
		
		_stateAlpha = mSprite.color.a;
		
		mSprite.enabled = true;
		
		_fadeState = State.FadeIn;
		_currentTime = 0.0f;
		
		if (EventChangeState != null)
		{
			EventChangeState(_fadeState);
		}
	}
	
	public void Update (float deltaTime)
	{
		float alpha;
		Color newColor = Color.black;
		
		switch(_fadeState)
		{
		case State.FadeOut:
			_currentTime += deltaTime;
			// Linear ramp from _stateAlpha. With a 0.2 s fade-out, alpha is 0.5 after 0.1 s; it is
			// clamped to 1 when Idle is entered.
			alpha = _stateAlpha + (_currentTime/_fadeOutTime);
			if(alpha >= 1.0f)
			{
				alpha = 1.0f;
				_stateAlpha = 1.0f;
				_currentTime = 0.0f;
				_fadeState = State.Idle;
				
				if (EventChangeState != null)
				{
					EventChangeState(_fadeState);
				}
			}
			
			newColor.a = alpha;
			mSprite.color = newColor;
			
			break;
			
		case State.Idle:
			// Without auto fade-in, Idle lasts until FadeIn is called. This branch counts with
			// Time.deltaTime rather than the deltaTime argument.
			if (_autoFadeIn)
			{
				_currentTime += Time.deltaTime;
				if(_currentTime >= _lifeTime)
				{
					_currentTime = 0.0f;
					// Moves straight into FadeIn without resetting the colour; _stateAlpha is
					// still 1 from the completed fade-out, so the ramp starts from black.
					_fadeState = State.FadeIn;
					
					if (EventChangeState != null)
					{
						EventChangeState(_fadeState);
					}
				}
			}
			break;
						
		case State.FadeIn:
			_currentTime += deltaTime;
			alpha = _stateAlpha - (_currentTime/_fadeInTime);
			if(alpha <= 0.0f)
			{
				alpha = 0.0f;
				_stateAlpha = 0.0f;
				_currentTime = 0.0f;
				
				// The sprite is disabled at zero alpha so it stops drawing once the fade has
				// cleared.
				mSprite.enabled = false;
				
				_fadeState = State.Finished;
				
				if (EventChangeState != null)
				{
					EventChangeState(_fadeState);
				}
			}
			
			newColor.a = alpha;
			mSprite.color = newColor;
			
			break;
		}
	}
}
