/*
 * Cross-fades between sounds using two audio sources in turn. Play creates the new object, moves
 * to the other slot, starts the object there with a fade-in and fades out the object in the slot
 * just left, so the two overlap for the fade time.
 */
using UnityEngine;

public class AudioTrack
{
	public AudioTrack()
	{
		mCurrent = 0;
		mSources = new AudioSource[kBufferSize];
		mAudioObjects = new AudioObject[kBufferSize];
	}
	
	public void Init(GameObject main)
	{
		for (int i = 0; i < kBufferSize; ++i)
		{
			AudioSource source = main.AddComponent<AudioSource>();
			source.playOnAwake = false;//will play dynamic
			mSources[i] = source;
		}
	}

	public void Stop()
	{
		Stop(kFadeTime);
	}
	
	public void Stop(float fadeTime)
	{
		StopBuffer(mCurrent, fadeTime);
		mStopped = true;
	}
	
	public AudioObject Play(string name)
	{
		return Play(name, kFadeTime);
	}
	
	public AudioObject Play(string name, float fadeTime)
	{
		int previous = mCurrent;
		
		AudioObject obj = AudioManager.Instance.CreateAudioClip(name);
		
		if (obj == null) 
		{
			return null;
		}
		
		AudioObject current = mAudioObjects[mCurrent];
		
		// Asking for the clip already current returns null and restarts nothing.
		if (current != null && !mStopped && current.Clip == obj.Clip) 
		{
			return null;
		}
		
		// Alternates the slot: 0 becomes 1 and 1 becomes 0.
		if (++mCurrent >= kBufferSize)
		{
			mCurrent = 0;
		}
		
		AudioSource audioSource = mSources[mCurrent];
		
		AudioObject previousObject = mAudioObjects[mCurrent];
		
		// The object still in the reused slot, started two plays earlier, is cut off at once.
		if (previousObject != null && !previousObject.IsFinished)
		{
			previousObject.Stop(0);
		}
		
		obj.SetSource(audioSource);
		
		obj.Play(fadeTime);
		
		mAudioObjects[mCurrent] = obj;
		mStopped = false;
		
		// previous was saved before the slot advanced, so this fades out the sound that was
		// playing until now.
		StopBuffer(previous, fadeTime);
			
		return obj;
	}
	
	/// <summary>
	/// Refreshes each slot's object's source volume so that changes to the global volumes take
	/// effect, and clears the slot once that object finishes.
	/// </summary>
	public void Update(float deltaTime)
	{
		for (int i = 0; i < kBufferSize; ++i)
		{
			if (mAudioObjects[i] != null)
			{
				mAudioObjects[i].SetVolumeOnSource();

				if (mAudioObjects[i].IsFinished)
				{
					mAudioObjects[i] = null;
				}
			}
		}
	}
	
	private void StopBuffer(int bufferIndex, float fadeTime)
	{
		AudioObject obj = mAudioObjects[bufferIndex];
		
		if (obj != null)
		{
			obj.Stop(fadeTime);
		}
	}
	
	/// <summary>
	/// Default fade for Play(name) and Stop().
	/// </summary>
	private const float kFadeTime = 1.0f;
	
	private const int kBufferSize = 2;
	
	private AudioSource[] mSources;
	
	private AudioObject[] mAudioObjects;
	
	private int mCurrent;
	
	private bool mStopped;
}
