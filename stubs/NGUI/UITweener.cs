// Stand-in for NGUI: the base of the tweens. A tween moves its factor from 0 to 1 over duration
// seconds (real time unless ignoreTimeScale is off), applies the sampled value each frame, and
// when a one-shot play ends it switches itself off, calls onFinished and sends callWhenFinished to
// eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted;
	float mStartTime;
	float mLastRealTime;
	float mFactor;
	float mDirection = 1f;

	public bool forward
	{
		get { return mDirection > 0f; }
	}

	protected void OnEnable()
	{
		mLastRealTime = Time.realtimeSinceStartup;
	}

	protected void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = ignoreTimeScale ? now - mLastRealTime : Time.deltaTime;
		mLastRealTime = now;
		float time = ignoreTimeScale ? now : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
			delta = 0f;
		}
		if (time < mStartTime)
		{
			return;
		}

		float step = (duration > 0f) ? delta / duration : 1000f;
		mFactor += step * mDirection;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - 1f);
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = -mDirection;
			}
		}

		bool done = style == Style.Once && (mFactor > 1f || mFactor < 0f);
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor, done);

		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished(this);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = val * val;
		}
		else if (method == Method.EaseOut)
		{
			val = 1f - (1f - val) * (1f - val);
		}
		else if (method == Method.EaseInOut)
		{
			val = val * val * (3f - 2f * val);
		}
		OnUpdate(val, isFinished);
	}

	// Plays towards the end (forward) or back towards the start.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of a forward play, applied at once; the next play begins after the delay.
	public void Reset()
	{
		mStarted = false;
		mFactor = forward ? 0f : 1f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
