/*
 * Wraps a GameObject's legacy Animation component so clips can be played by asset path. Each
 * request loads the clip from an asset bundle and registers it on the Animation, keeping at most
 * three registered clips and evicting the least recently requested. A base speed is stored for
 * each clip, so pause, resume and a global time scale work by multiplying live state speeds.
 * CrossFade holds the target clip on its last frame, and Update watches for the fade to finish,
 * then restores speeds and stops all animation. Instances register with AnimationUtilManager in
 * Awake and deregister in OnDestroy after releasing their clips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Ionic.Zlib;

public class AnimationUtil : MonoBehaviour
{
	/// <summary>
	/// Maximum number of unique clips kept registered on the Animation; AddClip evicts the oldest
	/// beyond this, so when four different clips are requested in turn the first one is removed.
	/// </summary>
	private const int _kAnimQueueMaxSize = 3;

	// class holding various properties to an animation state (currently only speed)
	private class Properties
	{
        public Properties()
        {
            _states = new List<AnimationClip>();
            _speed = new List<float>();
        }

		public void Add(AnimationClip state)
		{
            _states.Add(state);
            _speed.Add(1.0f);
		}
		
		public void Remove(AnimationClip state)
		{
			int idx = _states.IndexOf(state);
			_states.RemoveAt(idx);
			_speed.RemoveAt(idx);
		}
		
		public void Clear()
		{
			_states.Clear();
			_speed.Clear();
		}
		
		public bool Contains(AnimationClip state)
		{
			return (_states.Contains(state));
		}
		
		public float GetSpeed(AnimationClip state)
		{
			int idx = _states.IndexOf(state);
			return (_speed[idx]);
		}

		public void SetSpeed(AnimationClip state, float speed)
		{
			int idx = _states.IndexOf(state);
			_speed[idx] = speed;
		}

		public List<AnimationClip> States { get { return _states; } }

		/// <summary>
		/// Parallel lists: _speed[i] is the unscaled base speed of _states[i]. Add appends a speed
		/// of 1.0, and Remove deletes the same index from both lists so they stay aligned; lookups
		/// by clip need the clip to have been added.
		/// </summary>
		private List<AnimationClip> _states;
		private List<float> _speed;
	}

	private Animation _animation;
	private Properties _animationProperties;
	
	private bool _isPaused = false;
	/// <summary>
	/// State of the clip being crossfaded to; it is non-null only while a CrossFade is in progress,
	/// and Update watches it for the end of the fade.
	/// </summary>
	private AnimationState _crossfade = null;
	/// <summary>
	/// Clip most recently started by Play, CrossFade or PlayMixing; Stop and ResetCrossFade set it
	/// back to null, so the current-clip getters depend on it being set.
	/// </summary>
	private AnimationClip _currentAnim = null;

	/// <summary>
	/// Global multiplier applied on top of each clip's stored base speed.
	/// </summary>
	private float _timeScale = 1.0f;

	/// <summary>
	/// Registered clips in order of last request, oldest first; AddClip moves a re-requested clip
	/// to the end and evicts index 0 when the count passes _kAnimQueueMaxSize.
	/// </summary>
	private List<AnimationClip> _animClipUniqueQueue;

    /// <summary>
    /// Handle used for every bundle load; it is created once from the first requested path and
    /// released in ClearMemory.
    /// </summary>
    private BundleHandle mBundleHandle;
	
	public void OnDestroy()
	{
		ClearMemory();

		// Deregister this animation utility component.
		Singleton<AnimationUtilManager>.Instance.RemoveComponent(this);
	}

	/// <summary>
	/// Unregisters every queued clip from the Animation, empties the queue and the speed table,
	/// then releases the bundle handle; does nothing before Awake has created the queue.
	/// </summary>
	public void ClearMemory()
	{
		if (_animClipUniqueQueue != null)
		{
			foreach (AnimationClip clip in _animClipUniqueQueue)
			{
				if (clip != null)
				{
                    _animation.RemoveClip(clip);
				}
			}
			_animClipUniqueQueue.Clear();

			if (_animationProperties != null)
			{
				_animationProperties.Clear();
			}

            if (mBundleHandle != null)
            {
                mBundleHandle.Release();
            }
		}
	}

	public void Init()
	{
	}

	/// <summary>
	/// Caches this GameObject's Animation component, creates the empty speed table and clip queue,
	/// and registers with the manager; the other methods rely on these being set.
	/// </summary>
	public void Awake()
	{
		_animation = GetComponent<Animation>();
		
		_animationProperties = new Properties();

        _animClipUniqueQueue = new List<AnimationClip>();

		// Register this animation utility component.
		AnimationUtilManager animManager = Singleton<AnimationUtilManager>.Instance;
		animManager.AddComponent(this);

	}

	public bool IsAnimClipInQueue(AnimationClip clip)
	{
		return _animClipUniqueQueue.Contains(clip);
	}
	
	/// <summary>
	/// Unless paused, checks each frame whether the crossfade target has finished; because
	/// CrossFade sets it to ClampForever, its normalizedTime stays at or above 1 once it is done.
	/// </summary>
	public void Update()
	{
		if (_isPaused)
			return;

		// blend ended?
		if ((_crossfade != null) && (_crossfade.normalizedTime >= 1.0f))
		{
			// NOTE: setting _animation[*].speed doesn't actually work as expected
			// in some circumstances (e.g. if you are inactive for a while, foreach
			// will only iterate through a subset of the animations, however they
			// are retrieved via name so this doesn't really matter.)
			foreach (AnimationState state in _animation)
			{
				// States that have finished get base speed times time scale back, since CrossFade
				// set every playing state to speed 0.
				if (_animation[state.name].normalizedTime >= 1.0f)
					state.speed = _animationProperties.GetSpeed(state.clip) * _timeScale;
			}

			// Setting Once before dropping the reference ends the hold on the last frame, and
			// Stop() then stops every clip and leaves _currentAnim null.
			_crossfade.wrapMode = WrapMode.Once;
			_crossfade = null;

			Stop();
		}
	}
	
	/// <summary>
	/// Freezes every state by zeroing its speed; base speeds stay in _animationProperties so Resume
	/// can restore them.
	/// </summary>
	public void Pause()
	{
		_isPaused = true;
		
		foreach (AnimationState state in _animation)
			state.speed = 0;
	}
	
	public void Resume()
	{
		if (!_isPaused)
			return;

		// Speeds are written back before the flag is cleared, and only for states that are still
		// playing.
		UpdateSpeedsForAllStates();
		
		_isPaused = false;
	}

	public float TimeScale
	{
		get { return _timeScale; }
		
		set
		{
			_timeScale = value;
			
			// While paused the new scale is only stored and Resume applies it. Example: base speed
			// 2 with scale 0.5 gives a live speed of 1.
			if (!_isPaused)
				UpdateSpeedsForAllStates();
		}
	}
	
	public void CrossFade(string path)
	{
		CrossFade(path, -1, -1);
	}

	public void CrossFade(string path, float fadeDuration)
	{
		CrossFade(path, -1, fadeDuration);
	}

	// animDuration '-1' indicates the clip's length
	// fadeDuration '-1' indicates 0.1 * clip's length
	public void CrossFade(string path, float animDuration_, float fadeDuration_)
	{
		// AddClip loads and registers the clip, possibly evicting an older one; a null result
		// means loading failed and nothing happens.
		AnimationClip anim = AddClip(path);
		if (anim == null) { return; }
		string clipName = anim.name;
		
		// figure out animation/fade durations (-1 means use clip length defaults)
		float animDuration = (animDuration_ >= 0) ? animDuration_ : base.animation[clipName].length;
		// The default fade is a tenth of the clip length, e.g. 0.2 s for a 2 s clip. Both
		// durations are worked out before the pause check, so a call made while paused still loads
		// the clip.
		float fadeDuration = (fadeDuration_ >= 0) ?  fadeDuration_ : GetLength(GetClipName(path)) * 0.1f;
		
		if (_isPaused)
			return;

		ResetCrossFade();
		
		// pause currently playing animations
		foreach (AnimationState state in _animation)
		{
			if (_animation.IsPlaying(state.name))
				state.speed = 0;
		}
		
		// ClampForever keeps the target on its last frame with normalizedTime at or above 1, which
		// is what Update uses to detect the end of the fade.
		base.animation[anim.name].wrapMode = WrapMode.ClampForever;
		SetLength(anim.name, animDuration);
		
		_animation.CrossFade(clipName, fadeDuration);
		_crossfade = base.animation[clipName];
		_currentAnim = anim;
	}

	public void PlayMixing(string path, float animDuration, float targetWeight, Transform modelNodeTransform)
	{
        // Mixing is skipped entirely below the High device generation, and also while paused or
        // when no mask transform is given.
        if (Singleton<HdPlatform>.Instance.DeviceGeneration < eGeneration.High)
		{
			// mixing is too slow for old devices
			return;
		}
		
		if (_isPaused || (modelNodeTransform == null))
			return;
		
		// targetWeight is in range of (0.0f, 1.0f)
		// mixingMask = { node that defined the highest mixing transform in hierarchy tree }.
		AnimationClip anim = AddClip(path);
		if (anim == null) { return; }
		string clipName = anim.name;
		SetLength(anim.name, animDuration);			
		// Passing false adds only modelNodeTransform itself to the mixing mask, not its children;
		// Blend then moves the clip's weight toward targetWeight.
		_animation[clipName].AddMixingTransform(modelNodeTransform, false);

		_animation.Blend(clipName, targetWeight);
		_currentAnim = anim;
	}

	public void Play(string path, float animDuration)
	{
		Play(path, animDuration, WrapMode.Default, false);
	}
	
	public void Play(string path, float animDuration, WrapMode wrap)
	{
		Play(path, animDuration, wrap, true);
	}
	
	public void Play(string path)
	{
		Play(path, -1, WrapMode.Default, false);
	}
	
	public void Play(string path, WrapMode wrap)
	{
		Play(path, -1, wrap, true);
	}
	
	/// <summary>
	/// Shared by the public overloads. The overloads without a WrapMode pass applyWrapMode false,
	/// which leaves the state's wrap mode unchanged. While paused, the clip is still loaded and
	/// registered but not started, and _currentAnim keeps its value.
	/// </summary>
	private void Play(string path, float animDuration, WrapMode wrap, bool applyWrapMode)
	{
		AnimationClip anim = AddClip(path);
		if (anim == null) { return; }
		
		if (!_isPaused)
		{
			ResetCrossFade();
			
			// -1 indicates the clip's length
			SetLength(anim.name, (animDuration >= 0) ? animDuration : GetLength(anim.name));
			
			_animation.Play(anim.name);
			
			if (applyWrapMode)
			{
				_animation[anim.name].wrapMode = wrap;
			}

			_currentAnim = anim;
		}
	}
	
	/// <summary>
	/// Resumes first when paused, so stored speeds are written back before everything stops;
	/// Stop(path) instead does nothing while paused.
	/// </summary>
	public void Stop()
	{
		if (_isPaused)
			Resume();

		ResetCrossFade();
		_animation.Stop();
		_currentAnim = null;
	}

	public void Stop(string path)
	{
		string clipName = GetClipName(path);
		
		if (!_isPaused)
		{
			ResetCrossFade();
			_animation.Stop(clipName);
			_currentAnim = null;
		}
	}
	
	public float GetCurrentAnimClipLength()
	{
		return _animation[_currentAnim.name].length;
	}

	/// <summary>
	/// Loads and registers the clip as a side effect, which can evict another clip; returns 0 when
	/// loading fails.
	/// </summary>
	public float GetAnimClipLength(string path)
	{
		AnimationClip clip = AddClip(path);
		if (clip == null) { return 0; }
		return clip.length;
	}
	
	// returns the normalized length [0,1] of the specified animation
	// * This always seems to return 0 if not played.
	public float GetNormalizedTime(string path)
	{
		// Returns 0 when the clip is not registered on the Animation, for instance after it was
		// evicted from the queue.
		string clipName = GetClipName(path);
		
		if (base.animation.GetClip(clipName) != null)
			return _animation[clipName].normalizedTime;
		
		return 0;
	}
	
	public float GetNormalizedTimeOfCurrentClip()
	{
		if (_currentAnim != null)
			return GetNormalizedTime(_currentAnim);

		return 0;
	}
	
	/// <summary>
	/// Example: a normalized time of 0.25 with currentLength 4 gives 1.
	/// </summary>
	public float GetCurrentTime(string path, float currentLength)
	{
		float normalizedTime = GetNormalizedTime(path);
		return normalizedTime * currentLength;
	}
	
	public float GetCurrentClipTime()
	{
		if (_currentAnim != null)
			return GetCurrentTime(_currentAnim);

		return 0;
	}

	public float GetRemainingTime(string path, float currentLength)
	{
		float normalizedTime = GetNormalizedTime(path);
		// Clamped because normalized time can go past 1: 0.25 of a length of 4 leaves 3, while 1.5
		// of 4 would give -2 and returns 0 instead.
		float remainingTime = (1 - normalizedTime) * currentLength;

		if (remainingTime < 0)
			remainingTime = 0;

		return remainingTime;
	}
	
	/// <summary>
	/// Needs a current clip that is still in the speed table. The value becomes its base speed and
	/// is written to the live state, unscaled, only while that clip is playing.
	/// </summary>
	public void SetCurrentAnimSpeed(float value)
	{
		_animationProperties.SetSpeed(_currentAnim, value);
		
		if (_animation.IsPlaying(_currentAnim.name))
		{
			_animation[_currentAnim.name].speed = value;
		}
	}

	public void JumpToLastFrameOfCurrentAnimation()
	{
		if (_animation != null && _currentAnim != null && !string.IsNullOrEmpty(_currentAnim.name))
		{
			_animation[_currentAnim.name].normalizedTime = 1;
		}
	}
	
	public bool IsPlaying()
	{
		return _animation.isPlaying;
	}
	
	public bool IsPlaying(string path)
	{
		return _animation.IsPlaying(GetClipName(path));
	}

	/// <summary>
	/// Takes the file name and keeps the part after the last '@', so "Anims/hero@run" becomes
	/// "run"; with no '@', LastIndexOf gives -1 and "Anims/run" still yields "run".
	/// </summary>
	public static string GetClipName(string path)
	{
		string result = Path.GetFileName(path);
		result = result.Substring(result.LastIndexOf('@') + 1);
		return result;
	}
	
	// animDuration == -1 will set the clip's (default) length
	private void SetLength(string clipName, float animDuration)
	{
		// Nothing changes while paused. Otherwise the speed the state has after SetLength is
		// stored as its base speed and then multiplied by _timeScale, so later pause, resume or
		// scale changes start from the unscaled value.
		if (!_isPaused)
		{
			_animation.SetLength(clipName, animDuration);
			_animationProperties.SetSpeed(_animation[clipName].clip, _animation[clipName].speed);

			_animation[clipName].speed *= _timeScale;
		}
	}
	
	private float GetLength(string clipName)
	{
		return _animation[clipName].length;
	}

	private float GetCurrentTime(AnimationClip state)
	{
		return _animation[state.name].time;
	}

	private float GetNormalizedTime(AnimationClip state)
	{
		return _animation[state.name].normalizedTime;
	}

	/// <summary>
	/// Loads path + ".fbx" through the bundle manager and takes the named clip from the loaded
	/// GameObject's Animation component; returns null if the asset is not a GameObject.
	/// </summary>
	private AnimationClip GetAnimClip(string path)
	{
		AnimationClip clip = null;
		
		string clipName = GetClipName(path);

         string assetPath = path + ".fbx";

        if (mBundleHandle == null)
        {
            mBundleHandle = new BundleHandle(path);
        }

        UnityEngine.Object loaded = BundleManager.Instance.LoadAsset(assetPath, mBundleHandle, BundleJob.AssetType.Anim);

        //To access clip property. Need to introduce an fbx model with animation for this hack.
        GameObject dummy = loaded as GameObject;

        if (dummy != null)
        {
            clip = dummy.animation.GetClip(clipName);
        }

		return clip;
	}
	
	private AnimationClip AddClip(string path)
	{
		AnimationClip clip = GetAnimClip(path);

		if (clip == null) { return null; }
		
		return AddClip(clip);
	}
	
	private void UnloadAnimClipIfUnused(AnimationClip clip)
	{
	}

    // Add a clip to the animation and the unique queue (only 'MAX_ANIM_SIZE' of unique clips can remain on-memory)
	private AnimationClip AddClip(AnimationClip clip)
	{
		// A clip that is already known is only moved to the back of the queue, e.g. requesting A
		// when the queue is [A,B,C] gives [B,C,A].
		if (_animationProperties.Contains(clip))
		{
			if (_animClipUniqueQueue.Contains(clip))
			{
				_animClipUniqueQueue.Remove(clip);
				_animClipUniqueQueue.Add(clip);
			}
		}
		else
		{
            // A new clip gets base speed 1 and is queued. Adding D to [A,B,C] gives four entries,
            // which is over the limit, so A is dropped from the speed table and the Animation,
            // leaving [B,C,D].
            _animationProperties.Add(clip);

            // Adding this new clip to the animation array.
			_animation.AddClip(clip, clip.name);

			// Add this new clip to the queue.
			_animClipUniqueQueue.Add(clip);

			// Remove one item from the queue if it exceeds MAX_ANIM_SIZE.
			if (_animClipUniqueQueue.Count > _kAnimQueueMaxSize)
			{
				AnimationClip topClip = _animClipUniqueQueue[0];

				_animationProperties.Remove(topClip);
				_animation.RemoveClip(topClip);
				_animClipUniqueQueue.RemoveAt(0);
			}
		}

		return clip;
	}
	
	private void ResetCrossFade()
	{
		// Acts only during a crossfade: Once ends the ClampForever hold, and the current clip is
		// forgotten.
		if (_crossfade == null)
			return;

		_crossfade.wrapMode = WrapMode.Once;
		_crossfade = null;
		_currentAnim = null;
	}
	
	private void UpdateSpeedsForAllStates()
	{
		// Reapplies base speed times time scale to playing states only; stopped states keep
		// whatever speed they had.
		foreach (AnimationState state in _animation)
		{
			if (_animation.IsPlaying(state.name))
				state.speed = _animationProperties.GetSpeed(state.clip) * _timeScale;
		}
	}
} // end class AnimationUtil
