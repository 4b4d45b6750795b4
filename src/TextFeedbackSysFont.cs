/*
 * Drives a UI text label through show, hold and hide phases using an animation played forward and
 * then backward. Show enables the label and plays the clip forward, and Update notices when the
 * clip stops, starts a hold timer, and after the hold time calls Hide, which plays the clip in
 * reverse. When the reverse playback stops, the label is disabled and the parent object is
 * optionally destroyed. The showing, hiding and countWaitTime flags hold the current phase, and
 * Pause or a paused combat controller freezes the phase changes.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationUtil_UI))]
[RequireComponent(typeof(Animation))]
public class TextFeedbackSysFont : MonoBehaviour {
  // VARIABLES
  private AnimationUtil_UI _animUtil;
  private UISysFontLabel mText;

  // Inspector fields
  public bool _autoDestroy;
  /// <summary>
  /// When set, the label vanishes as soon as the hold time ends instead of staying visible while
  /// the clip plays in reverse.
  /// </summary>
  public bool _forwardOnly;
  /// <summary>
  /// Seconds the text stays fully shown between the forward and reverse animations.
  /// </summary>
  public float _waitTime = 1;
  /// <summary>
  /// Scales the reverse playback speed: 2 makes hiding twice as fast as showing.
  /// </summary>
  public float _hideSpeedMultiplier = 1.0f;

  // members
  private float _startTime;
  /// <summary>
  /// True only while holding between the end of the forward animation and the start of the hide.
  /// </summary>
  private bool _countWaitTime = false;
  /// <summary>
  /// +1 when showing, minus the hide multiplier when hiding; Update divides it by the time scale
  /// every frame.
  /// </summary>
  private float _speed;
  private bool _showing = false;
  private bool _hiding = false;
  private bool _isPaused=false;
  private bool _isPlaying=false;
  /// <summary>
  /// This functions happens at the beginning and we are using to initialize the component.
  /// </summary>
  public void Awake() {
    // INITIALIZE
    _animUtil = gameObject.GetComponent<AnimationUtil_UI>();
    mText = GetComponentInChildren<UISysFontLabel>();
  }

  public bool IsPlaying()
  {
    return _isPlaying;
  }

  private void DisableRender()
  {
    mText.enabled = false;
  }

  private void EnableRender()
  {
    mText.enabled = true;
  }

  public void SetText(string text, Color color, Color outlineColor) {
    mText.Text = LocaleManager.GetString(text);
    mText.color = color;
    mText.OutlineColor = outlineColor;
  }

  public void SetText(string text) {
    mText.Text = LocaleManager.GetString(text);
  }

  /// <summary>
  /// stops showing and texts and hides render. does NOT reset 3dtext to start point
  /// </summary>
  public void HideNow()
  {
    // Clears every phase flag so Update does nothing further until Show is called again.
    _isPlaying = false;
    _showing = false;
    _countWaitTime = false;
    _hiding = false;
    if (_animUtil != null)
    {
      _animUtil.Stop();
      DisableRender();
    }
  }

  public void Pause()
  {
    if (_animUtil != null)
    {
      _animUtil.Pause();
    }

    _isPaused = true;
  }

  public void Resume()
  {
    if (_animUtil != null)
    {
      _animUtil.Resume();
    }

    _isPaused = false;
  }

  public void Show()
  {
    if (!_showing)
    {
      // Calling Show during the hold phase only restarts the hold timer, which extends how long
      // the text stays up.
      if (!_countWaitTime)
      {
        EnableRender();
        PlayAnim(true);
        _isPlaying = true;
        _showing = true;
        _hiding = false;
      }
      else
      {
        _startTime = Time.time;
      }
    }
  }

  public void Hide()
  {
    // Repeated calls during a hide are ignored, so the reverse animation is not restarted.
    if (!_hiding)
    {
      PlayAnim(false);
      _showing = false;
      _hiding = true;
    }
  }

  private void PlayAnim(bool inAnim)
  {
    if (_animUtil != null)
    {
      // If the clip is still running, its current normalized time is written back, so a reversal
      // continues from the current point; otherwise playback starts at 0 for showing or 1 for
      // hiding.
      if (_animUtil.IsPlaying())
      {
        _animUtil.SetNormalizedTime(animation.clip, _animUtil.GetNormalizedTime(animation.clip));
      }
      else
      {
        _animUtil.SetNormalizedTime(animation.clip, inAnim ? 0.0f : 1.0f);
      }

      _speed = inAnim ? 1.0f : -1.0f * _hideSpeedMultiplier;
      _animUtil.SetSpeed(animation.clip, _speed);
      _animUtil.Play(animation.clip);
    }
  }

  public void Update() {
    if (CombatController.Instance != null && CombatController.Instance.CharacterControllersPaused) {
      return;
    }
    if (!_isPaused) {
      if (_showing) {
        if (_animUtil != null) {
          // Dividing by the time scale keeps the on-screen speed steady: at a time scale of 0.5 a
          // speed of 1 is set as 2.
          _animUtil.SetSpeed(animation.clip, _speed / Time.timeScale);
          // The end of the forward playback starts the hold phase from the current time.
          if (!_animUtil.IsPlaying()) {
            _showing = false;
            _countWaitTime = true;
            _startTime = Time.time;
          }
        }
      } else if (_hiding) {
        if (_animUtil != null) {
          _animUtil.SetSpeed(animation.clip, _speed / Time.timeScale);
          if (!_animUtil.IsPlaying()) {
            _hiding = false;
            _isPlaying = false;
            DisableRender();
            if (_autoDestroy) {
              // Destroys the parent object, so this component must sit under a parent when auto
              // destroy is on.
              Destroy(gameObject.transform.parent.gameObject);
            }
          }
        }
      }

      if (_countWaitTime) {
        // Uses Time.time, so the hold is measured in scaled game seconds.
        float diff = Time.time - _startTime;
        if (diff > _waitTime) {
          _countWaitTime = false;
          if (_forwardOnly) {
            DisableRender();
          }
          Hide();
        }
      }
    }
  }
}
