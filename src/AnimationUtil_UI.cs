/*
 * Wraps the Unity Animation component on the same GameObject so callers can play, cross-fade,
 * pause and rescale clips by passing an AnimationClip. Each public clip call first passes its clip
 * through AddClip, which registers it with the Animation and a Properties record and keeps at most
 * three clips, unloading the least recently used one. Properties holds each clip's base speed, and
 * the speed set on an AnimationState is rebuilt as base speed times _timeScale by Resume,
 * TimeScale and Update. A cross-fade holds its target on the last frame, and Update stops
 * everything once that target reaches its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationUtil_UI : MonoBehaviour
{
    /// <summary>
    /// Keeps two parallel lists: the speed at index i belongs to the clip at index i, so Add,
    /// Remove and Clear change both together. A newly added clip starts with base speed 1.0.
    /// </summary>
    public class Properties
    {
        public Properties()
        {
            _states = new List<AnimationClip>();
            _speed = new List<float>();
        }

        public void Add(AnimationClip state)
        {
            _states.Add( state );
            _speed.Add( 1.0f );
        }

        /// <summary>
        /// Precondition: the clip must already be present, since IndexOf returns -1 for an unknown
        /// clip and RemoveAt(-1) throws.
        /// </summary>
        public void Remove(AnimationClip state)
        {
            int index = _states.IndexOf(state);
            _states.RemoveAt(index);
            _speed.RemoveAt(index);
        }

        public void Clear()
        {
            _states.Clear();
            _speed.Clear();
        }

        public bool Contains(AnimationClip state)
        {
            return _states.Contains(state);
        }

        /// <summary>
        /// As with Remove, the clip must be present, or the -1 index throws.
        /// </summary>
        public float GetSpeed(AnimationClip state)
        {
            int index = _states.IndexOf(state);
            return _speed[index];
        }

        public void SetSpeed(AnimationClip state, float speed)
        {
            int index = _states.IndexOf(state);
            _speed[index] = speed;
        }

        /// <summary>
        /// Returns the live list itself, so adding or removing through it would leave _speed out of
        /// step.
        /// </summary>
        public List<AnimationClip> States
        {
            get { return _states; }
        }

        private List<AnimationClip> _states;
        private List<float> _speed;
    }

    /// <summary>
    /// Registers a clip on first use and keeps _animClipQueue in least-recently-used order. A new
    /// clip is added to Properties, to the Animation under its own name and to the end of the
    /// queue. When that makes four entries (the max is 3), the front clip is removed from all three
    /// and unloaded. A known clip is moved to the end of the queue instead. Because the getters
    /// call this too, merely querying a fourth distinct clip evicts the oldest one.
    /// </summary>
    void AddClip( AnimationClip state )
    {
        // The queue is created lazily here, and ClearMemory does nothing while it is still null.
        if( _animClipQueue == null )
        {
            _animClipQueue = new List<AnimationClip>();
        }

        if( !_animationProperties.Contains( state ) )
        {
            _animationProperties.Add( state );

            // Registering under state.name is what lets the other methods look the state up with
            // _animation[state.name].
            _animation.AddClip( state, state.name );

            _animClipQueue.Add( state );

            if( _animClipQueue.Count > _animQueueMaxSize )
            {
                AnimationClip oldestAnimationClip = _animClipQueue[ 0 ];
                _animationProperties.Remove( oldestAnimationClip );
                _animation.RemoveClip( oldestAnimationClip );
                _animClipQueue.RemoveAt( 0 );
                Resources.UnloadAsset( oldestAnimationClip );
            }
        }
        else
        {
            // Moving the clip to the end marks it most recently used, so it is evicted last.
            if( _animClipQueue.IndexOf( state ) != -1 )
            {
                _animClipQueue.RemoveAt( _animClipQueue.IndexOf( state ) );
                _animClipQueue.Add( state );
            }
        }
    }

    /// <summary>
    /// Cached clips are unloaded on destruction only if Init(true) was called; otherwise they stay
    /// loaded.
    /// </summary>
    public void OnDestroy()
    {
        if( _autoDestroy )
        {
            ClearMemory();
        }
    }

    /// <summary>
    /// Detaches and unloads every queued clip, then empties both the queue and Properties.
    /// </summary>
    public void ClearMemory()
    {

        if( _animClipQueue != null )
        {
            for( int i = 0; i < _animClipQueue.Count; ++i )
            {
                AnimationClip animClip = _animClipQueue[i];
                // The Unity null check skips entries whose clip is null or a destroyed object.
                if( animClip != null )
                {
                    _animationProperties.Remove( animClip );
                    _animation.RemoveClip( animClip );
                    Resources.UnloadAsset( animClip );
                }
            }

            _animClipQueue.Clear();
            _animationProperties.Clear();
        }
    }

    public void Init( bool autoDestroy  )
    {
        _autoDestroy = autoDestroy;
    }

    /// <summary>
    /// Requires an Animation component on the same GameObject, because the other methods use
    /// _animation without a null check.
    /// </summary>
    public void Awake()
    {
        _animation = GetComponent<Animation>();
        _animationProperties = new Properties();
    }

    /// <summary>
    /// Finishes a pending cross-fade once its target reaches the end of its clip. Nothing happens
    /// while the animations are paused.
    /// </summary>
    public void Update()
    {
        if( !_isPaused && _crossfade != null )
        {
            if( _crossfade.normalizedTime >= 1.0f )
            {
                // Gives each state whose normalizedTime has reached 1.0 its base speed times
                // _timeScale again.
                foreach( AnimationState state in _animation )
                {
                    if(_animation[state.name].normalizedTime >= 1.0f)
                    {
                        state.speed = _animationProperties.GetSpeed(state.clip) * _timeScale;
                    }
                }

                // _crossfade is cleared before Stop, so the ResetCrossFade inside Stop finds
                // nothing, and Stop clears _currentAnim itself.
                _crossfade.wrapMode = WrapMode.Once;
                _crossfade = null;

                Stop();
            }
        }
    }

    /// <summary>
    /// Sets each state's speed to 0. The base speeds in Properties are untouched, so Resume and
    /// TimeScale can rebuild the speeds from them.
    /// </summary>
    public void Pause()
    {
        foreach( AnimationState state in _animation )
        {
            state.speed = 0.0f;
            _isPaused = true;
        }
    }

    /// <summary>
    /// Only states that are still playing get base speed times _timeScale back; the others keep
    /// speed 0.
    /// </summary>
    public void Resume()
    {
        if( _isPaused )
        {
            foreach( AnimationState state in _animation )
            {
                if( _animation.IsPlaying( state.name ) )
                {
                    state.speed = _animationProperties.GetSpeed( state.clip ) * _timeScale;
                }
            }
            _isPaused = false;
        }
    }

    /// <summary>
    /// While paused, the new scale is only stored and Resume applies it later. Example: base speed
    /// 2 with scale 0.5 gives a playing state speed 1.
    /// </summary>
    public float TimeScale
    {
        get { return _timeScale; }
        set
        {
            _timeScale = value;

            if( !_isPaused )
            {
                foreach( AnimationState state in _animation )
                {
                    if( _animation.IsPlaying( state.name ) )
                    {
                        state.speed = _animationProperties.GetSpeed( state.clip ) * _timeScale;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cross-fades with a fade of one tenth of the clip's length, for example 0.2 s for a 2 s clip.
    /// While paused, the clip is only registered and nothing plays.
    /// </summary>
    public void CrossFade(AnimationClip state)
    {
        AddClip(state);

        string crossFadeStrName = state.name;

        if (!_isPaused)
        {
            ResetCrossFade();

            // Freezes every clip that is still playing, so it holds its pose while the new clip
            // fades in.
            foreach (AnimationState animationState in _animation)
            {
                if (_animation.IsPlaying(animationState.name))
                {
                    animationState.speed = 0;
                }
            }

            // ClampForever holds the last frame instead of ending, so the state stays at
            // normalizedTime 1.0 or more, which is what Update detects.
            _animation[crossFadeStrName].wrapMode = WrapMode.ClampForever;
            SetLength(state, _animation[crossFadeStrName].length);
			_animation.CrossFade(crossFadeStrName, 0.1f * GetLength(state));
            _crossfade = _animation[crossFadeStrName];

            _currentAnim = state;
        }
    }

    /// <summary>
    /// Same steps as the one-argument overload, but with a caller-chosen fade time in seconds.
    /// </summary>
    public void CrossFade(AnimationClip state, float fadeDuration)
    {
        AddClip(state);

        string crossFadeStrName = state.name;

        if (!_isPaused)
        {
            ResetCrossFade();

            foreach (AnimationState animationState in _animation)
            {
                if (_animation.IsPlaying(animationState.name))
                {
                    animationState.speed = 0;
                }
            }

            _animation[crossFadeStrName].wrapMode = WrapMode.ClampForever;
            SetLength(state, _animation[crossFadeStrName].length);
            _animation.CrossFade(crossFadeStrName, fadeDuration);
            _crossfade = _animation[crossFadeStrName];

            _currentAnim = state;
        }
    }

    /// <summary>
    /// Same steps again, but the clip's length is set to animDuration instead of its own length.
    /// </summary>
    public void CrossFade(AnimationClip state, float animDuration, float fadeDuration)
    {
        AddClip(state);

        string crossFadeStrName = state.name;

        if (!_isPaused)
        {
            ResetCrossFade();

            foreach (AnimationState animationState in _animation)
            {
                if (_animation.IsPlaying(animationState.name))
                {
                    animationState.speed = 0;
                }
            }

            _animation[crossFadeStrName].wrapMode = WrapMode.ClampForever;
			SetLength(state, animDuration);
            _animation.CrossFade(crossFadeStrName, fadeDuration);
            _crossfade = _animation[crossFadeStrName];

            _currentAnim = state;
        }
    }

    /// <summary>
    /// Drops the pending cross-fade: its state goes back to WrapMode.Once so it can end normally,
    /// and Update stops watching it. _currentAnim is cleared only when a cross-fade was pending.
    /// </summary>
    void ResetCrossFade()
    {
        if( _crossfade != null )
        {
            _crossfade.wrapMode = WrapMode.Once;
            _crossfade = null;
            
            _currentAnim = null;
        }
    }

    /// <summary>
    /// Plays for the given duration and replaces any pending cross-fade; while paused it only
    /// registers the clip.
    /// </summary>
    public void Play(AnimationClip state, float animDuration)
    {
        AddClip(state);

        string stateName = state.name;

        if (!_isPaused)
        {
            ResetCrossFade();
            
            SetLength(state, animDuration);
            _animation.Play(stateName);
            _currentAnim = state;
        }
    }

    public void Play(AnimationClip state, float animDuration, WrapMode wrap)
    {
        AddClip(state);

        string stateName = state.name;

        if (!_isPaused)
        {
            ResetCrossFade();
            
            SetLength(state, animDuration);
            _animation.Play(stateName);
            // The wrap mode is applied after Play, to the state that has just started.
            _animation[stateName].wrapMode = wrap;
            _currentAnim = state;
        }
    }
    
    public void Play(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        if(!_isPaused)
        {
            ResetCrossFade();
            
            // Passing the state's own length runs SetLength, so the base speed is recorded and
            // _timeScale applied before the clip plays.
            SetLength(state, GetLength(state));
            _animation.Play(stateName);
            _currentAnim = state;
        }
    }

    public void Play(AnimationClip state, WrapMode wrap)
    {
        AddClip(state);

        string stateName = state.name;

        if(!_isPaused)
        {
            ResetCrossFade();
            
            SetLength(state, GetLength(state));
            _animation.Play(stateName);
            _animation[stateName].wrapMode = wrap;
            _currentAnim = state;
        }
    }

    /// <summary>
    /// Resumes first so the states get their speeds back before every clip is stopped; this
    /// overload also acts while paused.
    /// </summary>
    public void Stop()
    {
        if(_isPaused)
        {
            Resume();
        }

        ResetCrossFade();
        _animation.Stop();
        _currentAnim = null;
    }

    /// <summary>
    /// Unlike Stop(), this only registers the clip while paused.
    /// </summary>
    public void Stop(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        if(!_isPaused)
        {
            ResetCrossFade();
            _animation.Stop(stateName);
            _currentAnim = null;
        }
    }

    /// <summary>
    /// Stores speed as the base speed and applies speed times _timeScale. While paused the call is
    /// ignored entirely, so Resume never sees the new value.
    /// </summary>
    public void SetSpeed(AnimationClip state, float speed)
    {
        AddClip(state);

        string stateName = state.name;

        if (!_isPaused)
        {
            _animationProperties.SetSpeed(_animation[stateName].clip, speed);
            _animation[stateName].speed = speed * _timeScale;
        }
    }

    /// <summary>
    /// Returns the applied speed, which includes _timeScale and any pause, not the stored base
    /// speed.
    /// </summary>
    public float GetSpeed(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        return _animation[stateName].speed;
    }

    /// <summary>
    /// Whatever speed the state has after _animation.SetLength is recorded as its base speed, and
    /// only then scaled by _timeScale. Swapping these two steps would store the scaled value as the
    /// base.
    /// </summary>
    public void SetLength(AnimationClip state, float animDuration)
    {
        AddClip(state);

        string stateName = state.name;

        if(!_isPaused)
        {
            _animation.SetLength(stateName, animDuration);
            _animationProperties.SetSpeed(_animation[stateName].clip, _animation[stateName].speed);
            _animation[stateName].speed *= _timeScale;   
        }
    }

    public float GetNormalizedTime(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        return _animation[stateName].normalizedTime;
    }

    public void SetNormalizedTime(AnimationClip state, float normalizedTime)
    {
        AddClip(state);

        string stateName = state.name;

        if(!_isPaused)
        {
            _animation[stateName].normalizedTime = normalizedTime;
        }
    }

    /// <summary>
    /// Example: normalizedTime 0.5 with currentLenght 4 gives 2. The length used is the caller's,
    /// not the state's.
    /// </summary>
    public float GetCurrentTime(AnimationClip state, float currentLenght)
    {
        AddClip(state);

        return GetNormalizedTime(state) * currentLenght;
    }

    /// <summary>
    /// Clamped at zero once the clip runs past its end. normalizedTime 1.25 with length 4 gives -1,
    /// which is returned as 0; normalizedTime 0.25 gives 3.
    /// </summary>
    public float GetRemainingTime(AnimationClip state, float currentLenght)
    {
        AddClip(state);

        float normalizedTime = GetNormalizedTime(state);
        float remainingTime = (1.0f - normalizedTime) * currentLenght;
        if(remainingTime < 0)
        {
            remainingTime = 0;
        }
        return remainingTime;
    }

    public float GetLength(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        return _animation[stateName].length;
    }

    /// <summary>
    /// True while any state of the Animation is playing, whichever clip it is.
    /// </summary>
    public bool IsPlaying()
    {
        return _animation.isPlaying;
    }

    public bool IsPlaying(AnimationClip state)
    {
        AddClip(state);

        string stateName = state.name;

        return _animation.IsPlaying(stateName);
    }

    /// <summary>
    /// Cleared by Stop, by Stop(clip) and by ResetCrossFade, so it can be null between plays.
    /// </summary>
    public AnimationClip GetCurrentAnim()
    {
        return _currentAnim;
    }

    private Animation _animation;
    private Properties _animationProperties;

    private bool _isPaused;
    private float _timeScale = 1.0f;

    /// <summary>
    /// The cross-fade target that Update watches; null when no cross-fade is pending.
    /// </summary>
    private AnimationState _crossfade;

    AnimationClip _currentAnim;

    /// <summary>
    /// Clips in least-recently-used order, oldest first; it holds at most _animQueueMaxSize entries
    /// after each AddClip.
    /// </summary>
    List<AnimationClip> _animClipQueue;

    int _animQueueMaxSize = 3;

    bool _autoDestroy;
}
