/*
 * Loads named sound definitions from XML and plays them on fixed tracks for music, ambient and
 * stinger sounds. OnDataLoaded parses each audio element into an AudioData keyed by name.
 * CreateAudioSources must run before any play, because it gives each track its audio sources on
 * the given GameObject. Play2d passes a name to a track, which calls CreateAudioClip to load the
 * clip and wrap it in an AudioObject that is also kept in a list. Update, called by the owner with
 * a time step, advances the tracks and every listed object and drops finished objects.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class AudioData
{
	public enum eCallbackType
	{
		Invalid,
		PlayAudio,
		Count
	}
	
	/// <summary>
	/// Missing elements fall back to defaults: empty name and file, volume 1, not looping, 2D, no
	/// callback state and callback time -1. callback_type is read only when present and otherwise
	/// stays Invalid.
	/// </summary>
	public AudioData(XmlNode node)
	{
		mName = HdXmlUtils.GetString(node, "name", string.Empty);
						
		mAudioFile = HdXmlUtils.GetString(node, "audioFile", string.Empty);
						
		mMaxVolume = HdXmlUtils.GetFloat(node, "maxvolume", 1.0f);
				
		// Stored as ints; the properties treat only the value 1 as true.
		mIsLoop = HdXmlUtils.GetInt(node, "loop", 0);
				
		mIs3d = HdXmlUtils.GetInt(node, "is3d", 0);
										
		HdUtils.stringToEnum<AudioManager.eAudioSourceType>(node["type"].InnerXml, out mAudioType);
				
		mCallbackState = HdXmlUtils.GetString(node, "callback_state", string.Empty);
								
		mCallbackTime = HdXmlUtils.GetFloat(node, "callback_time", -1.0f);
				
		mCallbackArg = HdXmlUtils.GetString(node, "callback_arg", string.Empty);
				
		if (node["callback_type"] != null)
		{			
			HdUtils.stringToEnum<eCallbackType>(node["callback_type"].InnerXml, out mCallbackType);
		}
	}
	
	public string Name
	{
		get
		{
			return mName;
		}
	}
	
	public string CallbackArg
	{
		get
		{
			return mCallbackArg;
		}
	}
	
	public string CallbackState
	{
		get
		{
			return mCallbackState;
		}
	}
	
	public eCallbackType CallbackType
	{
		get
		{
			return mCallbackType;
		}
	}
	
	public string AudioFile
	{
		get
		{
			return mAudioFile;
		}
	}
		
	public float CallbackTime
	{
		get
		{
			return mCallbackTime;
		}
	}
	
	public float MaxVolume
	{
		get
		{
			return mMaxVolume;
		}
	}
	
	public bool Is3d
	{
		get
		{
			return mIs3d == 1;
		}
	}
	
	public bool IsLoop
	{
		get
		{
			return mIsLoop == 1;
		}
	}
	
	public AudioManager.eAudioSourceType Type
	{
		get
		{
			return mAudioType;
		}
	}
	
	private string mName;
	private AudioManager.eAudioSourceType mAudioType;

	private string mAudioFile;
	private float mCallbackTime;
	private float mMaxVolume;
	
	private int mIs3d;
	private int mIsLoop;
	
	private eCallbackType mCallbackType;
	private string mCallbackArg;
	private string mCallbackState;
}

public class AudioManager : Singleton<AudioManager>
{
	public enum eAudioSourceType
	{
		Music,
		Effect,
		Environment,
		Stinger,
		Ui,
		Count
	}
		
	public enum eAudioTrack
	{
		Music,
		Environment,
		Stinger,
		Count,
	}
	
	/// <summary>
	/// Arrays are sized by the Count members so that each enum value indexes its own slot; all
	/// per-type volumes start at 1.
	/// </summary>
	public AudioManager()
	{
		mAudioDataDict = new Dictionary<string, AudioData>();
		mAudioList = new List<AudioObject>();
		mAudioTracks = new AudioTrack[(int)eAudioTrack.Count];
		mAudioVolumes = new float[(int)eAudioSourceType.Count];
		
		for (int i = 0; i < (int)eAudioSourceType.Count; ++i)
		{
			mAudioVolumes[i] = 1f;
		}
		
		mSFXVolume = 1f;
		mMusicVolume= 1f;
	}
	
	/// <summary>
	/// Not clamped; AudioObject applies it to Music and Stinger at the source.
	/// </summary>
	public float MusicVolume
	{
		get
		{
			return mMusicVolume;
		}
		
		set
		{
			mMusicVolume = value;
		}
	}
	
	public float SFXVolume
	{
		get {
			return mSFXVolume;
		}
		set {
			mSFXVolume = value;
		}
	}
	
	
	/// <summary>
	/// Returns null for an unknown name or a clip that fails to load. Each call loads and wraps the
	/// clip anew, so the same name twice gives two objects, both added to the list that Update
	/// drives.
	/// </summary>
	public AudioObject CreateAudioClip(string name)
	{
		AudioData data = null;
				
		if (!mAudioDataDict.TryGetValue(name, out data))
		{
			return null;
		}
		
		string audioFilePath = data.AudioFile;
		AudioClip audioClip = (AudioClip)HdResources.Load(audioFilePath, null);
		
		if (audioClip == null)
		{
			return null;
		}
		
		AudioObject result = new AudioObject(audioClip);
		
		result.SetData(data);
		
		mAudioList.Add(result);
				
		return result;
	}
	
	public float GetVolume(eAudioSourceType type)
	{
		return mAudioVolumes[(int)type];
	}
	
	public void SetVolume(eAudioSourceType type, float value)
	{
		value = Maths.Clamp(value, 0.0f, 1.0f);
		
		mAudioVolumes[(int)type] = value;
	}
	
	private void ParseObjects(XmlNode node)
	{
		// Emptying the list means objects created earlier are no longer advanced by Update.
		Clear();
		
		for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name == "audio")
			{
				AudioData data = new AudioData(child);
				
				// A later entry with the same name replaces the earlier one.
				mAudioDataDict[data.Name] = data;
			}
		}
	}
	
	public void OnDataLoaded(object assetData, string assetPath, string assetID)
	{
		TextAsset dataAsset = assetData as TextAsset;

		HdXmlReader reader = new HdXmlReader(dataAsset, assetPath);
		
		XmlDocument doc = reader.GetDoc();
		
		// The definitions must sit under a root element named xml.
		XmlNode root = doc["xml"];
		
		ParseObjects(root);
	}
	
	public void Clear()
	{
		if (mAudioDataDict != null)
		{
			mAudioDataDict.Clear();
		}
		
		if (mAudioList != null)
		{
			mAudioList.Clear();
		}
	}
	
	public void CreateAudioSources(GameObject main)
	{
		for (int i = 0; i < (int)eAudioTrack.Count; ++i)
		{
			AudioTrack track = new AudioTrack();
			
			track.Init(main);
			
			mAudioTracks[i] = track;
		}
	}

	/// <summary>
	/// Effect and Ui return null. A stinger plays with no fade, so the previous stinger is also cut
	/// off at once.
	/// </summary>
	public AudioObject Play2d(eAudioSourceType type, string name)
	{
		AudioObject audioObject = null;
		
		switch (type)
		{
		case eAudioSourceType.Environment:
			audioObject = mAudioTracks[(int)eAudioTrack.Environment].Play(name);
			break;
		case eAudioSourceType.Music:
			audioObject = mAudioTracks[(int)eAudioTrack.Music].Play(name);
			break;
		case eAudioSourceType.Stinger:
			audioObject = mAudioTracks[(int)eAudioTrack.Stinger].Play(name, 0);
			break;
		}
		
		return audioObject;
	}
	
	/// <summary>
	/// Tracks fade out over their default time; Effect and Ui do nothing.
	/// </summary>
	public void Stop2d(eAudioSourceType type)
	{
		switch (type)
		{
		case eAudioSourceType.Environment:
			mAudioTracks[(int)eAudioTrack.Environment].Stop();
			break;
		case eAudioSourceType.Music:
			mAudioTracks[(int)eAudioTrack.Music].Stop();
			break;
		case eAudioSourceType.Stinger:
			mAudioTracks[(int)eAudioTrack.Stinger].Stop();

			break;
		}
	}
	
	public void Update(float deltaTime)
	{
		for (int i = 0; i < (int)eAudioTrack.Count; ++i)
		{
			AudioTrack track = mAudioTracks[i];
			if (track != null)
			{
				track.Update(deltaTime);
			}
		}
		
		// Walks backwards so that RemoveAt does not skip the element after a removed one.
		for (int i = mAudioList.Count - 1; i >= 0; --i)
		{
			AudioObject obj = mAudioList[i];
			
			obj.Update(deltaTime);
			
			if (obj.IsFinished)
			{
				mAudioList.RemoveAt(i);
			}
		}
	}
	
	public float GetAudioTypeVolume(eAudioSourceType type)
	{
		return mAudioVolumes[(int)type];
	}
	
	/// <summary>
	/// Needs CreateAudioSources to have run, since track slots stay null until then.
	/// </summary>
	public void StopAll()
	{
		foreach(AudioTrack audioTrack in mAudioTracks)
		{
			audioTrack.Stop();
		}
	}
	
	private Dictionary<string, AudioData> mAudioDataDict;
	private List<AudioObject> mAudioList;
	private AudioTrack[] mAudioTracks;
	private float[] mAudioVolumes;
	private float mMusicVolume;
	private float mSFXVolume;

}
