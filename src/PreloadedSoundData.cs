/// <summary>
/// Loads the AudioEvents.xml config asynchronously through BundleManager. In the callback, it
/// builds both a PlayerSoundController and a GameplaySoundController from the same loaded data.
/// Until that callback runs, both getters return null, so LoadAudioEvents must be called and must
/// complete before either controller is used. Clear destroys whichever controllers exist.
/// </summary>
public class PreLoadedSoundData
{
    public PlayerSoundController GetPlayerSoundController()
    {
        return mPlayerSoundController;
    }

    public GameplaySoundController GameplaySounds
    {
        get { return mGameplaySoundController; }
    }

    private void Clear()
    {
        if (mPlayerSoundController != null)
        {
            mPlayerSoundController.Destroy();
        }

		if(mGameplaySoundController != null)
		{
			mGameplaySoundController.Destroy();
		}
    }

    public void LoadAudioEvents()
    {
        BundleManager bundleManager = BundleManager.Instance;

        string path = GameUtils.getConfigPath("ConfigCore/AudioEvents.xml");
        bundleManager.LoadTextAsync(path, OnAudioEventsLoaded, BundleJob.AssetType.Config);
    }

    private void OnAudioEventsLoaded(object data, string assetPath, string assetID)
    {
        mPlayerSoundController = new PlayerSoundController();
        mPlayerSoundController.OnDataLoaded(data, assetPath, assetID);

		mGameplaySoundController = new GameplaySoundController();
		mGameplaySoundController.OnDataLoaded(data, assetPath, assetID);
    }
    
    private PlayerSoundController mPlayerSoundController;
	private GameplaySoundController mGameplaySoundController;
}
