/*
 * Wraps one clip and its definition in a small state machine: idle, fading in, playing, fading out
 * and finished. SetData and then SetSource must come before Play, since Play and Update read both
 * the data and the source. Each Update advances a fade or watches for the end of playback, then
 * recomputes the source volume from the fade level, the per-type volume and the global music or
 * SFX volume. A definition can request a follow-up play at a set time during playback or when the
 * sound ends on its own.
 */
using UnityEngine;

public class AudioObject
{
	public AudioObject(AudioClip audioClip)
	{
		mClip = audioClip;
		
		mState = eState.Idle;
		
		// Target level, replaced by MaxVolume once SetData runs.
		mDstVolume = 1.0f;
		mCurrentVolume = 0f;
		// Fade level times per-type volume, before the global volume is applied.
		mActualVolume = -1f;
		mForceStop = false;
		
		mCallBackDone = false;
	}
	
	~AudioObject()
	{
		
	}
	
	public void SetData(AudioData data)
	{
		mData = data;
		
		mDstVolume = mData.MaxVolume;
	}

	public void SetSource(AudioSource source)
	{
		mSource = source;
		
		mSource.clip = mClip;
		mSource.loop = mData.IsLoop;
		
		// The source is stopped so that nothing sounds until Play sets the real level.
		mSource.volume = 1.0f;
		
		mSource.Stop();
	}
	
	public void Play(float fadeInTime)
	{
		if (fadeInTime > 0)
		{
			mState = eState.FadingIn;
			
			mTotalFadeTime = fadeInTime;
			
			mCurrentFadeTime = 0;
			
			mCurrentVolume = 0;
			// A fade-in starts from silence.
			mActualVolume = 0;
		}
		else
		{
			mCurrentVolume = mDstVolume;
			
			mState = eState.Playing;
		}
		
		SetVolumeOnSource();

		mSource.Play();
	}

	public AudioClip Clip
	{
		get
		{
			return mClip;
		}
	}
	
	public AudioData Data
	{
		get
		{
			return mData;
		}
	}
	
	public int Type
	{
		get
		{
			return (int)mData.Type;
		}
	}
	
	public void SetVolumeOnSource()
	{
		AudioManager.eAudioSourceType audioType = mData.Type;
		
		float volume = 1.0f;
		
		// Music and Stinger use MusicVolume, Environment and Effect use SFXVolume, and Ui keeps 1;
		// a level of 0.8 with type volume 0.5 and music volume 0.5 gives 0.2.
		if (audioType == AudioManager.eAudioSourceType.Music || audioType == AudioManager.eAudioSourceType.Stinger)
		{
			volume = AudioManager.Instance.MusicVolume;
		}
		else if (audioType == AudioManager.eAudioSourceType.Environment || audioType == AudioManager.eAudioSourceType.Effect)
		{
			volume = AudioManager.Instance.SFXVolume;
		}
		
		float typeVolume = AudioManager.Instance.GetAudioTypeVolume(mData.Type);
		
		mActualVolume = mCurrentVolume * typeVolume;
		
		if (mSource != null)
		{
			mSource.volume = mActualVolume * volume;
		}
	}
	
	public void Update(float deltaTime)
	{
		switch (mState)
		{
		case eState.Idle:
			break;
		case eState.FadingIn:
			mCurrentFadeTime += deltaTime;
			
			if (mCurrentFadeTime >= mTotalFadeTime)
			{
				mCurrentFadeTime = mTotalFadeTime;

				mState = eState.Playing;
			}
			
			// Linear ramp: with a 2 second fade, 0.5 seconds elapsed and a maximum of 0.8, the
			// level is 0.2.
			mCurrentVolume = mDstVolume * (mCurrentFadeTime / mTotalFadeTime);

			break;
		case eState.FadingOut:
			mCurrentFadeTime += deltaTime;
			
			if (mCurrentFadeTime >= mTotalFadeTime)
			{
				mCurrentFadeTime = mTotalFadeTime;
			
				InternalStop();
			}
			
			// Ramps from the level at which the fade began, so a stop during a fade-in fades down
			// from there and reaches 0 at the end.
			mCurrentVolume = mInitialFadeVolume * (1 - (mCurrentFadeTime / mTotalFadeTime));
			
			break;
		case eState.Playing:
			// mCallBackDone limits the timed callback to once per object.
			if (mData.CallbackState == "Playing" && mData.CallbackTime > 0 && mSource.time >= mData.CallbackTime && mCallBackDone == false)
			{
				mCallBackDone = true;
				
				CheckForCallBack();
			}
			
			// A non-looping clip that has stopped on its own ends the object; looping clips end
			// only through Stop.
			if (mSource != null && !mSource.loop && !mSource.isPlaying)
			{
				InternalStop();
			}

			break;
		}
		
		SetVolumeOnSource();
	}
	
	public void Stop(float fadeTime)
	{
		// Marks the stop as requested, which suppresses the Finished callback so that only a
		// natural end chains.
		mForceStop = true;
		
		// Exactly 0 stops immediately; any other value starts a fade-out.
		if (fadeTime == 0)
		{
			InternalStop();
		}
		else
		{
			mTotalFadeTime =fadeTime;
		
			mCurrentFadeTime = 0;
		
			mInitialFadeVolume = mCurrentVolume;
		
			mState = eState.FadingOut;
		}
	}
	
	public bool IsFinished
	{
		get
		{
			return mState == eState.Finished;
		}
	}
	
	private void CheckForCallBack()
	{
		switch (mData.CallbackType)
		{
		case AudioData.eCallbackType.Invalid:
			break;
		case AudioData.eCallbackType.PlayAudio:
			// The follow-up always goes to the music track, whatever this object's type, and that
			// track cross-fades to it.
			AudioManager.Instance.Play2d(AudioManager.eAudioSourceType.Music, mData.CallbackArg);
			break;
		}
	}
	
	private void InternalStop()
	{
		mSource.Stop();
		
		Debug.Log("Stopped " + mClip.ToString() + " (" + GetHashCode() + ")");
		
		mState = eState.Finished;
		
		if (mData.CallbackState == "Finished" && !mForceStop && !mData.IsLoop)
		{
			CheckForCallBack();
		}
	}
	
	private enum eState
	{
		Idle,
		FadingIn,
		Playing,
		FadingOut,
		Finished	
	}
	
	private AudioClip mClip;
	private AudioSource mSource;
	
	private AudioData mData;
	private eState mState;

	private bool mForceStop;
	
	private float mCurrentFadeTime;
	private float mTotalFadeTime;
	private float mInitialFadeVolume;
	private float mCurrentVolume;
	private float mActualVolume;
	
	private float mDstVolume;
	
	private bool mCallBackDone;
}
