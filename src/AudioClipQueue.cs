/*
 * Caches audio clips by path in a bounded list, loading a clip through BundleManager only when its
 * path is not already held. PushIfNotExists is the single entry point: a hit returns the stored
 * clip, and a miss loads, appends and, once the list exceeds its maximum length, drops the oldest
 * entry. All loads share one BundleHandle, which Destroy releases.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioClipQueue
{
	private List<AudioClipItem> mAudioClipQueue;
	private int mQueueLength;
	protected BundleHandle mBundleHandle = null;
		
	public AudioClipQueue (int maxLength)
	{
		this.mQueueLength = maxLength;
		this.mAudioClipQueue = new List<AudioClipItem>();
		mBundleHandle = new BundleHandle("AudioClipQueueBundleHandle");
	}

	public AudioClip PushIfNotExists(string audioClipPath)
	{
		AudioClip resultClip = GetClipWithPath(audioClipPath);

		if(resultClip == null)
		{
			AudioClip clipToExtrack = BundleManager.Instance.LoadAsset(audioClipPath, mBundleHandle, BundleJob.AssetType.Audio) as AudioClip;
			AudioClipItem clip = new AudioClipItem(clipToExtrack, audioClipPath);
			this.mAudioClipQueue.Add(clip);

			// Eviction follows insertion order alone, because a cache hit never moves its item.
			// With maxLength 2, pushing A, B, A, C leaves B and C.
			if(this.mAudioClipQueue.Count > this.mQueueLength)
			{
				PopUp();
			}

			resultClip = clip.Clip;
		}

		DebugDisplayQueue();

		return resultClip;
	}

	public void Destroy()
	{
		if(mBundleHandle != null)
		{
			mBundleHandle.Release();
		}
	}
	#region private functions
	private AudioClip GetClipWithPath(string path)
	{
		foreach(AudioClipItem clipItem in mAudioClipQueue)
		{
			if(clipItem.ClipPath == path)
			{
				return clipItem.Clip;
			}
		}

		return null;
	}

	private void PopUp()
	{
		mAudioClipQueue.RemoveAt(0);
	}

	#endregion

	#region DebugFuntions

	private void DebugDisplayQueue()
	{
	}


	#endregion
}


public class AudioClipItem
{
	private AudioClip		mClip;
	private string 			mClipPath;

	public AudioClipItem(AudioClip clip, string path)
	{
		this.Clip = clip;
		this.ClipPath = path;
	}

	#region Accessors
	public AudioClip Clip
	{
		get{return this.mClip;}
		set{this.mClip = value;}
	}

	public string ClipPath
	{
		get{return this.mClipPath;}
		set{this.mClipPath = value;}
	}
	#endregion
}
