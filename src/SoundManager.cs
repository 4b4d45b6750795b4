/*
 * Runs all game audio from one GameObject that survives scene loads: five shared sound-effect
 * channels, one stinger source, and a looping music source driven by a state machine. Initialize
 * must run first, because it creates the sources, the seeker, the bundle list and the clip queue
 * that the other methods read. A music request only records the clip, the seek time and the fade
 * time, then sets FadeOut. Each later BGMUpdate call advances one step, by Time.deltaTime: fade
 * out, load the asset asynchronously, start at the seek time, fade in. Audio bundles are loaded
 * asynchronously and tracked by handle, so they can be released by name or all together on quit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// Only gates PlaySoundEffect; effects already playing are not stopped when this turns false.
	/// </summary>
	public bool EnableSFX
	{
		get { return _enableSFX; }
		set { _enableSFX = value; }
	}

	public bool EnableBGM
	{
		get { return _enableBGM; }
		// Only a real change does anything. Disabling saves the clip name and position, using the
		// pending seek time when the source is not playing, then sets Disabled so BGMUpdate
		// silences the source. Enabling sets Idle and resumes from the saved point.
		set
		{
			if (_enableBGM && !value)
			{
				_enableBGM = value;

				if (_bgmSource != null && _bgmSource.isPlaying)
				{
					_bgmSeeker.LastClipName = this._currentBGM;
					_bgmSeeker.LastClipTime = this._bgmSource.time;
					mCurrentBGMState = BGMState.State_Disabled;
				}
				else if (_bgmSource != null)
				{
					_bgmSeeker.LastClipName = this._currentBGM;
					_bgmSeeker.LastClipTime = this.mSeekTime;
					mCurrentBGMState = BGMState.State_Disabled;
				}
				
			}
			else if(!_enableBGM && value)
			{
				_enableBGM = value;
			
				if(_bgmSource != null)
				{					
					mCurrentBGMState = BGMState.State_Idle;
					ResumeBGM();
				}			
			}			
		}
	}

	/// <summary>
	/// Holds the clip name and position recorded when music was disabled. ResumeBGM reads them
	/// back, and so does StartPlayingClip when seekLastTime is set.
	/// </summary>
	public class BGMSeeker
	{
		public BGMSeeker( )
		{
			LastClipName = string.Empty;
			LastClipTime = 0.0f;
		}

		public string LastClipName { get; set; }
		public float LastClipTime { get; set; }		
	}

	private bool _enableBGM = true;
	private bool _enableSFX = true;

	private float	_sfxVolume = 1.0f;
	private float	_bgmVolume = 1.0f;		
	private string	_currentBGM = string.Empty;
	/// <summary>
	/// Both channel arrays are sized by this, so at most five effects overlap and a sixth request
	/// replaces a playing one.
	/// </summary>
	private const int _sfxChannelsNumber = 5;

	private BGMSeeker _bgmSeeker;
	
	public BackgroundMusicList _backgroundMusicList;
	private GameObject mGameObject;
	private AudioSource _bgmSource = new AudioSource();
	private AudioSource mStingerSource;
	private AudioSource[] _sfxChannel;
	/// <summary>
	/// Time.time at which each channel last started a clip; the channel-stealing search treats the
	/// smallest value as the oldest.
	/// </summary>
	private float[] _sfxChannelTimeStamp;
	private AudioEchoFilter mAudioEchoFilter;

	private AudioClipQueue mAudioClipQueue;
	private int mAudioClipQueueSize = 5;

	private List<BundleHandle> mBundleHandles;
	private BundleHandle mBgmHandle;
	
	private bool mAudioGeneraleventsLoaded = false;
	/// <summary>
	/// Normal flow is FadeOut, Stopped, Loading, Ready, FadeIn, Playing. Idle waits for a request,
	/// and Disabled keeps the source silent.
	/// </summary>
	private enum BGMState
	{
		State_Idle,
		State_Loading,
		State_Ready,
		State_Stopped,
		State_FadeIn,
		State_FadeOut,
		State_Playing,
		State_Disabled,
		State_Invalid
	}
	private BGMState mCurrentBGMState;
	/// <summary>
	/// Playback position in seconds that the Ready step applies right after Play.
	/// </summary>
	private float mSeekTime;	
	private float mFadeTime;
	/// <summary>
	/// Counts up from 0 to mFadeTime during fade-in, and down from mFadeTime toward 0 during
	/// fade-out.
	/// </summary>
	private float mTime;

	private bool mInitialized = false;
	/// <summary>
	/// The stinger and music sources take the music volume and the effect channels take the effect
	/// volume; playOnAwake is off so nothing sounds until requested.
	/// </summary>
	public void Initialize()
	{
		mGameObject = new GameObject("SoundManager");
		Object.DontDestroyOnLoad(mGameObject);

		_sfxChannel          = new AudioSource[_sfxChannelsNumber];
		_sfxChannelTimeStamp = new float[_sfxChannelsNumber];
		for (int i = 0; i < _sfxChannelsNumber; i++) {
			_sfxChannel[i] = mGameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			_sfxChannel[i].volume = _sfxVolume;
		}
		mStingerSource = mGameObject.AddComponent (typeof(AudioSource)) as AudioSource;
		mStingerSource.loop = false;
		mStingerSource.volume = _bgmVolume;
		mStingerSource.playOnAwake = false;

		_bgmSource     = mGameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		_bgmSource.loop = true;
		_bgmSource.volume = _bgmVolume;
		_bgmSource.playOnAwake = false;
		mCurrentBGMState = BGMState.State_Idle;

		_bgmSeeker = new BGMSeeker();
		
		mAudioEchoFilter = mGameObject.AddComponent(typeof(AudioEchoFilter)) as AudioEchoFilter;
		// 500 ms echo delay, decay ratio 0.1, half wet and half dry; it stays off until EnableEcho
		// turns it on.
		mAudioEchoFilter.delay = 500.0f;
		mAudioEchoFilter.decayRatio = 0.1f;
		mAudioEchoFilter.wetMix = 0.5f;
		mAudioEchoFilter.dryMix = 0.5f;
		mAudioEchoFilter.enabled = false;

		mBundleHandles = new List<BundleHandle>();
		mAudioClipQueue = new AudioClipQueue(mAudioClipQueueSize);
		mInitialized = true;
	}

	/// <summary>
	/// IsGeneralEventLoaded turns true only when the general-events bundle's load callback arrives,
	/// and PlaySoundEffect ignores requests until then. Without bundles, the flag is set at once.
	/// </summary>
	public void LoadPersistantAudioBundles()
	{
		if (BundleManager.Instance.LoadAssetsFromBundles)
		{
			LoadBundleForAudio("audio_syncload_generalevents");
			LoadBundleForAudio("audio_syncload_player");
			LoadBundleForAudio("audio_syncload_charactersharedsfx");
			LoadBundleForAudio("audio_syncload_gameplaystingers");
		}
		else
		{
			mAudioGeneraleventsLoaded = true;
		}
	}
	
	public void LoadBossSpecificSounds()
	{
		if (BundleManager.Instance.LoadAssetsFromBundles)
		{
			UnloadAllBossSpecificSounds();

			// The labour index is zero-based while bundle names count from 1, so index 2 loads
			// "audio_enemyspecific_labour3boss".
			int bossLabourIndex = Main.Instance.playerProfile.LabourManager.CurrentLabourIndex + 1;
			string bossBundleName = string.Format("audio_enemyspecific_labour{0}boss", bossLabourIndex);
			LoadBundleForAudio(bossBundleName);
		}
	}
	
	public void UnloadAllBossSpecificSounds()
	{
		// Releases the boss bundle of every labour from 1 to Count; a name with no held handle is
		// skipped.
		for (int i = 0; i < Main.Instance.playerProfile.LabourManager.AllLabours.Count; ++i)
		{
			string bossBundleName = string.Format("audio_enemyspecific_labour{0}boss", i + 1);
			UnLoadGamePlayAudioBundle(bossBundleName);
		}
	}

	public void LoadPlayerSpecificSounds(PlayerInfoData[] playerIds)
	{
		if (BundleManager.Instance.LoadAssetsFromBundles)
		{
			// Unloading compares heroes against the profile's SelectedPlayers, not against
			// playerIds.
			UnloadPlayerSpecificSoundsForUnselectedPlayers();
			foreach(PlayerInfoData playerInfo in playerIds)
			{
				string playerBundleName = string.Empty;
				switch(playerInfo.ObjectId)
				{
				case "hero_hercules":
					{
						playerBundleName = "audio_playerspecific_hercules";
						break;
					}
				case "hero_tydeus":
					{
						playerBundleName = "audio_playerspecific_tydeus";
						break;
					}
				case "hero_amphiaraos":
					{
						playerBundleName = "audio_playerspecific_amphiaraos";
						break;
					}
				case "hero_atalanta":
					{
						playerBundleName = "audio_playerspecific_atalanta";
						break;
					}
				case "hero_autolycus":
					{
						playerBundleName = "audio_playerspecific_autolycus";
						break;
					}
				case "hero_rhesus":
					{
						playerBundleName = "audio_playerspecific_rhesus";
						break;
					}
				default:
					{
						playerBundleName = string.Empty;
						break;
					}
				}
				// Unknown hero ids give an empty name and are skipped, and a hero listed twice
				// loads only once because its handle is already held.
				if (!string.IsNullOrEmpty (playerBundleName) && !HasAudioBundleHandle(playerBundleName))
				{
					LoadBundleForAudio (playerBundleName);
				}
			}
		}
	}

	/// <summary>
	/// For each known hero that the profile has not selected, maps the id to its bundle name and
	/// releases that bundle.
	/// </summary>
	public void UnloadPlayerSpecificSoundsForUnselectedPlayers()
	{
		PlayerInfoData[] playerProfileInfo = Main.Instance.playerProfile.SelectedPlayers;
		var playerList = Singleton<HdHeroDataManager>.Instance.DataList;
		foreach (HeroData hData in playerList)
		{
			bool bIsPlayerSelected = false;
			foreach (PlayerInfoData pInfo in playerProfileInfo) 
			{
				if (hData.ObjectId == pInfo.ObjectId) 
				{
					bIsPlayerSelected = true;
					break;
				}
			}

			if (bIsPlayerSelected == true)
			{
				continue;
			}

			string playerBundleName = string.Empty;
			switch(hData.ObjectId)
			{
			case "hero_hercules":
			{
				playerBundleName = "audio_playerspecific_hercules";
				break;
			}
			case "hero_tydeus":
			{
				playerBundleName = "audio_playerspecific_tydeus";
				break;
			}
			case "hero_amphiaraos":
			{
				playerBundleName = "audio_playerspecific_amphiaraos";
				break;
			}
			case "hero_atalanta":
			{
				playerBundleName = "audio_playerspecific_atalanta";
				break;
			}
			case "hero_autolycus":
			{
				playerBundleName = "audio_playerspecific_autolycus";
				break;
			}
			case "hero_rhesus":
			{
				playerBundleName = "audio_playerspecific_rhesus";
				break;
			}
			default:
			{
				playerBundleName = string.Empty;
				break;
			}
			}

			UnLoadGamePlayAudioBundle(playerBundleName);
		}
	}
	
	/// <summary>
	/// The break right after Remove ends the enumeration, because continuing a foreach over a list
	/// that was just changed would throw. Only the first matching handle is released.
	/// </summary>
	public void UnLoadGamePlayAudioBundle(string name)
	{
		foreach (BundleHandle handle in mBundleHandles)
		{
			if (handle != null)
			{
				if (handle.DebugName == name)
				{
					handle.Release();
					mBundleHandles.Remove(handle);
					break;
				}
			}
		}
		
	}
	
	private bool HasAudioBundleHandle(string bundleName)
	{
		foreach (BundleHandle handle in mBundleHandles)
		{
			if (handle != null && handle.DebugName == bundleName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The handle is recorded before the asynchronous load finishes, so HasAudioBundleHandle and
	/// the unload methods already see bundles still in flight.
	/// </summary>
	private void LoadBundleForAudio(string bundleName)
	{
		var bundleHandle = new BundleHandle(bundleName);
		BundleManager.Instance.LoadBundleAsync(bundleName, OnAudioBundleLoaded, bundleHandle, BundleJob.AssetType.Audio);
		mBundleHandles.Add(bundleHandle);
	}

	/// <summary>
	/// Load callback from BundleManager; only the general-events bundle changes state here.
	/// </summary>
	void OnAudioBundleLoaded(string bundleName)
	{
		Debug.Log(" Loaded audio bundle" + bundleName);
		if (bundleName == "audio_syncload_generalevents")
		{
			mAudioGeneraleventsLoaded = true;
		}
	}

	public bool IsGeneralEventLoaded
	{
		get {
			return mAudioGeneraleventsLoaded;
		}
	}

	public void EnableEcho(bool enable)
	{
		mAudioEchoFilter.enabled = enable;
	}

	public bool BGMExists(string bgm)
	{
		return (HdBGMDataManager.Instance.GetDataById(bgm) != null);
	}

	/// <summary>
	/// With a current track, restores the saved name and position and jumps straight to Ready. That
	/// skips fade-out and loading and restarts the clip already on the source, and mFadeTime 0
	/// makes fade-in reach full volume at once. With no track yet, starts menu music with a 0.35 s
	/// fade.
	/// </summary>
	public void ResumeBGM()
	{	
		if(_enableBGM)
		{
			if(!string.IsNullOrEmpty(_currentBGM))
			{
				mFadeTime = 0;
				mSeekTime = _bgmSeeker.LastClipTime;
				_currentBGM = _bgmSeeker.LastClipName;
				
				mCurrentBGMState = BGMState.State_Ready;			
			}
			else
			{
				PlayMenuBGM(0.35f, false);
			}			
		}		
	}

	/// <summary>
	/// True for the requested track even while it is still fading out, loading or fading in.
	/// </summary>
	public bool IsPlayingBGM(string clipName)
	{
		if(_enableBGM && string.Equals(clipName, _currentBGM))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Each Play* method picks a track from HdBGMDataManager and requests it only if it differs
	/// from _currentBGM, so repeating a request does not restart the music.
	/// </summary>
	public void PlayRandomGameplayBGM(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetRandomGameplayBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}		
	}
	public void PlayRandomGameplayBossBGM(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetRandomGameplayBossBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}		
	}

	public void PlayRandomGameplayBossBGMFinal(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetRandomGameplayBossFinalBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}		
	}

	public void PlayMenuBGM(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetMenuBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}
	}	

	public void PlayStoreBGM(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetStoreBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}
	}

	public void PlayPreCombatBGM(float fadeTime, bool seekLastTime = false)
	{
		string bgm = HdBGMDataManager.Instance.GetPreCombatBGM();
		if(_currentBGM != bgm)
		{
			StartPlayingClip(fadeTime, bgm, seekLastTime);
		}
	}

	/// <summary>
	/// Despite the name, StopBGMWithFade stops the source at once; the state becomes Idle only if
	/// the source was playing.
	/// </summary>
	public void StopBGM()
	{
		if(_enableBGM)
		{
			StopBGMWithFade();
		}
	}

	public void StopStinger()
	{
		if(_enableBGM)
		{
			StopStingersWithFade();
		}
	}

	/// <summary>
	/// Resumes at the saved time only when the requested clip is the one stored in the seeker;
	/// otherwise starts at 0.
	/// </summary>
	private void StartPlayingClip(float fadeTime, string clip, bool seekLastTime = false)
	{
		if(_enableBGM)
		{
			if(seekLastTime && clip == _bgmSeeker.LastClipName)
			{
				PlayBGMWithFade(clip, fadeTime, _bgmSeeker.LastClipTime);
			}
			else
			{
				PlayBGMWithFade(clip, fadeTime, 0);
			}			
		}
	}

	private void StopBGMWithFade( )
	{	
		if (_bgmSource.isPlaying)
		{
			_bgmSource.Stop();
			mCurrentBGMState = BGMState.State_Idle;
		}	
	}

	private void StopStingersWithFade( )
	{
		if (mStingerSource.isPlaying) {
			mStingerSource.Stop();
		}		
	}

	protected bool CheckClip(object asset, string filePath)
	{
		AudioClip clip = (asset as AudioClip);
		if (asset != null && clip != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	protected void OnBGMLoaded(object asset, string filePath, string assetID)
	{
		if (CheckClip(asset, filePath))
		{
			AudioClip clip = (asset as AudioClip);
			if (clip != null)
			{
				_bgmSource.clip = clip;

				if (_enableBGM)
				{
					mCurrentBGMState = BGMState.State_Ready;
				}
			}
		}
	}
	
	/// <summary>
	/// Requests are refused, with a warning, in the Stopped, Loading and Disabled states. Because
	/// mTime starts at fadeTime, the first FadeOut step sets the volume to full and then ramps it
	/// down.
	/// </summary>
	private void PlayBGMWithFade(string bgmDataFilePath, float fadeTime, float seekTime = 0.0f)
	{		
		mSeekTime = seekTime;
		mFadeTime = fadeTime;
		mTime = fadeTime;
		
		if(mCurrentBGMState != BGMState.State_Playing &&  mCurrentBGMState != BGMState.State_FadeIn &&  mCurrentBGMState != BGMState.State_FadeOut && mCurrentBGMState != BGMState.State_Idle && mCurrentBGMState != BGMState.State_Ready)
		{
			HdDebug.Warning("Already loading BGM" + _currentBGM + " ,can not load : " + bgmDataFilePath);
			return;
		}
		
		_currentBGM = bgmDataFilePath;
		mCurrentBGMState = BGMState.State_FadeOut;				
	}

	public void BGMUpdate()
	{
		if(!mInitialized)
		{
			return;
		}
		switch(mCurrentBGMState)
		{
		case BGMState.State_Idle:
			{
				break;
			}
		case BGMState.State_Loading:
			{
				break;
			}
		// Time is set after Play so the clip starts at the seek point, and mTime resets so fade-in
		// climbs from silence.
		case BGMState.State_Ready:
			{
				_bgmSource.Play();
				_bgmSource.time = mSeekTime;
				mTime = 0;
				mCurrentBGMState = BGMState.State_FadeIn;
				break;
			}
		case BGMState.State_Stopped:
			{
				// Releases the previous music handle before loading into a new one; OnBGMLoaded
				// moves on to Ready only while music is enabled.
				_bgmSource.Stop();
				if (mBgmHandle != null)
				{
					mBgmHandle.Release();
					mBgmHandle = null;
				}
				mBgmHandle = new BundleHandle(_currentBGM);
				BundleManager.Instance.LoadAssetAsync(_currentBGM, OnBGMLoaded, mBgmHandle, BundleJob.AssetType.Audio);
				mCurrentBGMState = BGMState.State_Loading;
				break;
			}
		case BGMState.State_FadeIn:
			{
				// Volume is mTime/mFadeTime times _bgmVolume. For example, a 2 s fade at volume
				// 0.8 gives 0.4 after about 1 s. The clamp catches mTime overshooting past the
				// fade time.
				if(mFadeTime > 0)
				{
					if(mTime < mFadeTime || _bgmSource.volume < _bgmVolume)
					{
						_bgmSource.volume = (mTime/mFadeTime) * _bgmVolume;
						mTime += Time.deltaTime;	
					}
					else
					{
						_bgmSource.volume = _bgmVolume;
						mCurrentBGMState = BGMState.State_Playing;
					}				
				}
				else
				{
					_bgmSource.volume = _bgmVolume;
					mCurrentBGMState = BGMState.State_Playing;
				}
				
				_bgmSource.volume = Mathf.Clamp(_bgmSource.volume, 0.0f, 1.0f);
				break;			
			}
		case BGMState.State_FadeOut:
			{
				if(mFadeTime > 0)
				{
					// mTime can drop below zero and give a negative volume; the clamp pins it to
					// 0, and the next step moves to Stopped.
					if(mTime > 0 || _bgmSource.volume > 0)
					{
						_bgmSource.volume = (mTime/mFadeTime) * _bgmVolume;
						mTime -= Time.deltaTime;
					}
					else
					{
						_bgmSource.volume = 0.0f;
						mCurrentBGMState = BGMState.State_Stopped;
					}
				}
				else
				{
					_bgmSource.volume = 0.0f;
					mCurrentBGMState = BGMState.State_Stopped;
				}
				
				_bgmSource.volume = Mathf.Clamp(_bgmSource.volume, 0.0f, 1.0f);
				break;
			}
		case BGMState.State_Playing:
			{
				// Restarts the looping source if it has stopped while the state is still Playing.
				if(!_bgmSource.isPlaying)
				{
					_bgmSource.Play();
				}
				break;
			}
		case BGMState.State_Disabled:
			{
				if(_bgmSource.isPlaying)
				{
					_bgmSource.Stop();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Drops clip references only from idle effect channels and an idle stinger; sounds still
	/// playing are untouched.
	/// </summary>
	public void ClearAllSFX( )
	{
		for(int i = 0; i < _sfxChannelsNumber; i++ ) {
			if( !_sfxChannel[i].isPlaying ) {
				_sfxChannel[i].clip = null;
			}
		}
		if (mStingerSource != null && !mStingerSource.isPlaying)
		{
			mStingerSource.clip = null;
		}
	}

	/// <summary>
	/// Stops every effect channel but leaves the stinger and music alone.
	/// </summary>
	public void StopAllSFX( ) {
		for(int i = 0; i < _sfxChannelsNumber; i++ ) {
			_sfxChannel[i].Stop();
			_sfxChannel[i].clip = null;
		}
	}

	protected void OnSFXClipLoaded(object asset, string filePath, string assetID)
	{
		if (CheckClip(asset, filePath))
		{
			AudioClip clip = (asset as AudioClip);
			if (clip != null)
			{
				PlaySoundEffect(clip, false);
			}
		}
	}

	/// <summary>
	/// Requests are ignored until the general-events bundle has loaded. A null clip from the queue
	/// means nothing plays.
	/// </summary>
	public void PlaySoundEffect(string clipPath) 
	{
		if(!mAudioGeneraleventsLoaded)
		{
			return;
		}

		if(string.IsNullOrEmpty(clipPath) == false)
		{
			//load and push into queue	//
			AudioClip clip = mAudioClipQueue.PushIfNotExists(clipPath);
			if(clip != null)
			{
				PlaySoundEffect(clip, false);
				return;
			}
		}
		else
		{
			HdDebug.Warning("audio clip path is null or empty");
		}
	}
	


	/// <summary>
	/// The first idle channel, in index order, takes the clip. If every channel is busy, foundIndex
	/// moves to channel i when i's priority value is no greater and its start time is earlier.
	/// Example: equal priorities and start times 5, 3, 4, 1, 2 pick index 3. Returns null when
	/// effects are disabled or the clip is missing.
	/// </summary>
	private AudioSource PlaySoundEffect(AudioClip clip, bool loop) {
		if(_enableSFX && clip)
		{
			int i = 0;
			int foundIndex = 0;
			
			for(; i < _sfxChannelsNumber; i++ ) {
				if( !_sfxChannel[i].isPlaying ) {
					_sfxChannel[i].Stop();
					
					if( loop ) {
						_sfxChannel[i].clip = clip;
						_sfxChannel[i].loop = true;
						_sfxChannel[i].Play();
					}
					else {
						_sfxChannel[i].clip = clip;
						_sfxChannel[i].loop = false;
						_sfxChannel[i].Play();
					}
					
					_sfxChannelTimeStamp[i] = Time.time;
					
					return _sfxChannel[i];
				}
				else {
					if( _sfxChannel[foundIndex].priority >= _sfxChannel[i].priority 
						&& _sfxChannelTimeStamp[foundIndex] > _sfxChannelTimeStamp[i]) {
						foundIndex = i;
					}
				}
			}
			
			if(i == _sfxChannelsNumber){
				_sfxChannel[foundIndex].Stop();
				
				if( loop ) {
					_sfxChannel[foundIndex].clip = clip;
					_sfxChannel[foundIndex].loop = true;
					_sfxChannel[foundIndex].Play();
				}
				else {
					_sfxChannel[foundIndex].clip = clip;
					_sfxChannel[foundIndex].loop = false;
					_sfxChannel[foundIndex].Play();
				}
				
				_sfxChannelTimeStamp[foundIndex] = Time.time;
				
				return _sfxChannel[foundIndex];
			}
		}
		else if(clip == null)
		{
		 	HdDebug.Log("Can not play SFX : clip is null");
		}
		
		return null;
	}
	
	/// <summary>
	/// Stingers are gated by the music setting, not the effect setting.
	/// </summary>
	public void PlayStingerSound(string clipPath) 
	{
		if(_enableBGM)
		{		
			if(string.IsNullOrEmpty(clipPath) == false)
			{
				AudioClip clip = mAudioClipQueue.PushIfNotExists(clipPath);
				if(clip != null)
				{
					PlayStingerSound(clip);
					return;
				}
			}
			else
			{
				HdDebug.Warning("audio clip path is null or empty");
			}
		}
	}
	
	/// <summary>
	/// Returns the stinger source even when nothing was played.
	/// </summary>
	public AudioSource PlayStingerSound(AudioClip clip) {
		if(_enableBGM && clip)
		{
			// stop current playing stinger before play the new one.

			mStingerSource.Stop();
			mStingerSource.clip = clip;
			mStingerSource.loop = false;
			mStingerSource.Play();
			
			HdDebug.Log("Playing Stinger : " + clip.name);		
		}
		
		return mStingerSource;
	}

	/// <summary>
	/// Music pitch is always set; the stinger and effect channels change only while playing, so
	/// idle ones keep their old pitch.
	/// </summary>
	public void SetGlobalPitch(float pitch)
	{	
		for (int ii = 0; ii < 2; ii++)
		{
			if (_bgmSource != null)
				_bgmSource.pitch = pitch;
		}		

		if (mStingerSource != null && mStingerSource.isPlaying)
			mStingerSource.pitch = pitch;

		foreach(AudioSource source in _sfxChannel)
		{
			if (source != null && source.isPlaying)
				source.pitch = pitch;	
		}
	}

	/// <summary>
	/// Releases every bundle handle and the music handle, then destroys the clip queue;
	/// mBundleHandles is null afterwards.
	/// </summary>
	public void OnApplicationQuit()
	{
		OnApplicationPause (true);
		
		foreach (BundleHandle handle in mBundleHandles) 
		{
			if (handle != null)
			{
				handle.Release ();
			}
		}
		mBundleHandles = null;
		if (mBgmHandle != null)
		{
			mBgmHandle.Release();
			mBgmHandle = null;
		}
		if (mAudioClipQueue != null)
		{
			mAudioClipQueue.Destroy();
		}
	}

	public void OnApplicationPause(bool pause)
	{
		if(!pause && _enableBGM && _bgmSource != null && mCurrentBGMState == BGMState.State_Playing)
		{

		}		
	}

	public enum BGMPlayState
	{
		Stoped = 0,
		Playing = 1
	}
}
