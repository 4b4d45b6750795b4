/*
 * Wraps the video-ad library as a plugin. Parse reads the "android"/"live" section of its config
 * node for two optional provider blocks. Initialize builds a provider for each block with an app
 * id; if there are none it disables the plugin, and otherwise it passes them to VideoAds.Init and
 * subscribes to the reward, start and finish events. ShowVideo starts playback one at a time,
 * tracked by a flag that the finish event clears. Start and finish pause and resume game sounds,
 * and a reward credits hard currency, saves the profile and shows a popup.
 */
using System;
using System.Xml;
using Zenmetor.VideoAds;
using Zenmetor.VideoAds.Providers;

public class PluginVideoAds : PluginBase
{
    // Constructor/Destructor
    //
    public PluginVideoAds()
        : base(DebugLog.Type.Advertizing, "VideoAds")
    {
        mAdColonyAppVersion = null;
        mAdColonyAppId = null;
        mAdColonyZoneId = null;

        mFlurryAdsAppId = null;
        mFlurryAdsSpaceName = null;

        mShowingVideo = false;
    }

    ~PluginVideoAds()
    {
    }

    // PluginBase Overrides
    //
    public override void Parse(XmlNode node)
    {
        base.Parse(node);

        string platformName = "android";
        string modeName = "live";

        XmlNode platform = HdXmlUtils.GetChild(node, platformName);
        // The section read is fixed to android/live, whatever platform is running.
        XmlNode mode = HdXmlUtils.GetChild(platform, modeName);

        XmlNode adColony = HdXmlUtils.GetChild(mode, "adcolony");
        // A missing block leaves its fields null, which Initialize reads as that provider being
        // absent.
        if (adColony != null)
        {
            mAdColonyAppVersion = HdXmlUtils.GetString(adColony, "app_ver", null);
            mAdColonyAppId = HdXmlUtils.GetString(adColony, "app_id", null);
            mAdColonyZoneId = HdXmlUtils.GetString(adColony, "zone_id", null);
        }

        XmlNode flurryAds = HdXmlUtils.GetChild(mode, "flurryads");
        if (flurryAds != null)
        {
            mFlurryAdsAppId = HdXmlUtils.GetString(flurryAds, "app_id", null);
            mFlurryAdsSpaceName = HdXmlUtils.GetString(flurryAds, "ad_space_name", null);
        }
    }

    public override void Initialize()
    {
        if (!Enabled)
            return;

        // Assemble the providers
        //
        System.Collections.Generic.List<IProvider> providers = new System.Collections.Generic.List<IProvider>();
        // Only the app id decides whether a provider is included, so its other fields may still be
        // null.
        if (mAdColonyAppId != null)
            providers.Add(new AdColonyProvider(mAdColonyAppVersion, mAdColonyAppId, mAdColonyZoneId));
        if (mFlurryAdsAppId != null)
            providers.Add(new FlurryAdsProvider(mFlurryAdsAppId, mFlurryAdsSpaceName, 1u));

        if (providers.Count == 0)
        {
            // Returns before Init and before any event subscription, so no handler here is
            // attached.
            Disable();
            return;
        }

        VideoAds.Init(providers.ToArray());

        VideoAds.onReward += OnReward;
        VideoAds.onStarted += OnVideoStarted;
        VideoAds.onFinished += OnVideoFinished;
        AddMessage(string.Format("Initialized."));
    }

    public bool ShowVideo()
    {
        if (!Enabled)
            return false;

        if (!VideoAds.isAvailable)
            return false;

        // Returns true while a video is already playing, so a repeat request counts as success
        // without a second Show.
        if (mShowingVideo)
        {
            return true;
        }

        // The flag is cleared only in OnVideoFinished.
        mShowingVideo = true;
        VideoAds.Show();
        AddMessage("Showing video.");
        return true;
    }

    public int GetExpectedReward()
    {
        if (!Enabled)
            return 0;

        // Returns 0 when the plugin is disabled; otherwise the library's value is cast to int.
        return (int)VideoAds.GetExpectedReward();
    }

    public override void DebugPrint()
    {
        if (!Enabled)
            return;

        AddMessage(string.Format("Expected Reward: {0}", GetExpectedReward()));
        AddMessage(string.Format("AdColony App Version: {0}", mAdColonyAppVersion));
        AddMessage(string.Format("AdColony App ID: {0}", mAdColonyAppId));
        AddMessage(string.Format("AdColony Zone ID: {0}", mAdColonyZoneId));

        AddMessage(string.Format("FlurryAds App ID: {0}", mFlurryAdsAppId));
        AddMessage(string.Format("FlurryAds Space Name: {0}", mFlurryAdsSpaceName));

        AddMessage(string.Format("Debug Info: {0}", VideoAds.debugInfo));
    }

    // Event Listeners
    //
    private void OnReward(uint reward)
    {
        PlayerClientProfile playerProfile = Main.Instance.playerProfile;
        // The uint reward is cast to int and saved at once, before the popup is built.
        playerProfile.AddHardCurrency((int)reward, PlayerClientProfile.EconomyType.VideoAd, "Reward", "Reward", false);
        playerProfile.Save();

        AddMessage(String.Format("Received reward: {0} HC.", reward));

        PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
        popup.SetDelegates(OnPopupOk, null, null, null);
        popup.SetTitle(LocaleManager.GetString("video_ads_reward_title"));

        // The localized text is a format string whose {0} receives the reward amount.
        string text = String.Format(LocaleManager.GetString("video_ads_reward_text"), reward);
        popup.SetUserText(text);
    }

    private void OnPopupOk(System.Object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    private void OnVideoStarted()
    {
        // Sounds stay paused until OnVideoFinished resumes them.
        Singleton<HdPlatform>.Instance.PauseAllSounds();
    }

    private void OnVideoFinished()
    {
        mShowingVideo = false;
        Singleton<HdPlatform>.Instance.UnpauseAllSounds();
    }

    // Member Data
    //
    private string mAdColonyAppVersion;
    private string mAdColonyAppId;
    private string mAdColonyZoneId;

    private string mFlurryAdsAppId;
    private string mFlurryAdsSpaceName;

    private bool mShowingVideo;
}
