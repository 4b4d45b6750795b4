/*
 * Eases an image MotionBlur effect in and out with animation curves on high-generation platforms.
 * On other platforms, or when the scene has no MotionBlur, the component disables itself in Start.
 * EnableMotionBlur and DisableMotionBlur only set the state and reset the timer. Update then
 * advances the time and scales the curve value by _blurAmount until the target is reached.
 */
using System;
using UnityEngine;

public class MotionBlurController : MonoBehaviour
{
	public float			_blurAmount = 0.5f;
	public AnimationCurve	_enableEasing;
	public AnimationCurve	_disableEasing;
	
	private bool					_enabled = false;
	private MotionBlurState			_motionBlurState;
	private MotionBlur				_motionBlur;
	private float					_motionBlurTime;
	
	void Start()
	{
		if (Singleton<HdPlatform>.Instance.IsHighGeneration())
		{
			_motionBlur = UnityEngine.Object.FindObjectOfType(typeof(MotionBlur)) as MotionBlur;
			if (_motionBlur != null)
			{
				Setup();
			}
			else
			{
				this.enabled = false;
			}
		}
		else
		{
			this.enabled = false;
		}
	}
	
	private void Setup()
	{
		if (Singleton<HdPlatform>.Instance.IsHighGeneration())
		{
			_motionBlur.enabled = false;
			// Finished leaves Update idle until a blur is requested.
			_motionBlurState = MotionBlurState.Finished;
			_motionBlurTime = 0.0f;
		}
	}
	
	public void Restart()
	{
		if (enabled)
		{
			Setup();
		}
	}
	
	void OnEnable()
	{
		if (Singleton<HdPlatform>.Instance.IsHighGeneration())
		{
			// Both public requests are ignored while _enabled is false, which covers platforms
			// that are not high generation.
			_enabled = true;
		}
	}
	
	void OnDisable()
	{
		_enabled = false;
		if (_motionBlur != null)
		{
			_motionBlur.blurAmount = 0;
			_motionBlurState = MotionBlurState.Finished;
			_motionBlur.enabled = false;
		}
	}
	
	void Update()
	{
		switch(_motionBlurState)
		{
		case MotionBlurState.EasingIn:
			_motionBlurTime += Time.deltaTime;
			// Curve output is multiplied by _blurAmount, so the curve must reach 1 for Running to
			// be entered. A curve peaking at 0.9 leaves the state in EasingIn with blur 0.45 at
			// the default amount.
			_motionBlur.blurAmount = _enableEasing.Evaluate(_motionBlurTime) * _blurAmount;
			if (_motionBlur.blurAmount >= _blurAmount)
			{
				_motionBlur.blurAmount = _blurAmount;
				_motionBlurState = MotionBlurState.Running;
			}
			break;
		case MotionBlurState.EasingOut:
			_motionBlurTime += Time.deltaTime;
			_motionBlur.blurAmount = _disableEasing.Evaluate(_motionBlurTime) * _blurAmount;
			// Likewise, the disable curve must reach 0 or below before the blur is switched off.
			if (_motionBlur.blurAmount <= 0)
			{
				_motionBlur.blurAmount = 0;
				_motionBlurState = MotionBlurState.Finished;
				_motionBlur.enabled = false;
			}
			break;
		}
	}
	
	public void EnableMotionBlur()
	{
		if (enabled && _enabled)
		{
			_motionBlurState = MotionBlurState.EasingIn;
			_motionBlur.enabled = true;
			_motionBlur.blurAmount = 0;
			_motionBlurTime = 0;
		}
	}
	
	public void DisableMotionBlur()
	{
		if (enabled && _enabled)
		{
			_motionBlurState = MotionBlurState.EasingOut;
			_motionBlurTime = 0;
		}
	}
	
	private enum MotionBlurState
	{
		EasingIn = 0,
		Running,
		EasingOut,
		Finished
	}
}
