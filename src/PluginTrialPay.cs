/*
 * Integrates an offer-wall SDK as a plugin. Parse stores three config strings, and Initialize
 * subscribes to the closed and reward events before calling Init with the integration code.
 * OpenOfferWall opens the wall one at a time and pauses game sounds. The closed event clears the
 * open flag, restores sound and shows a placement. The reward event credits hard currency, saves
 * the profile and shows a one-button popup.
 */
using System;
using System.Xml;

using Zenmetor;
using Zenmetor.Plugins.AAds;
using Zenmetor.PushNotifications;

public class PluginTrialPay : PluginBase
{
    // Constructor/Destructor
    //
    public PluginTrialPay()
        : base(DebugLog.Type.Advertizing, "TrialPay")
    {
        _offerwallOpen = false;
    }

    ~PluginTrialPay()
    {
        // Unsubscribing mirrors Initialize, which subscribes only when the plugin is enabled.
        if (!Enabled)
            return;

        TrialPay.onOfferwallClosed -= OnOfferwallClosed;
        TrialPay.onReward -= OnReward;
    }

    // PluginBase Overrides
    //
    public override void Parse(XmlNode node)
    {
        base.Parse(node);

        _integrationCode = HdXmlUtils.GetString(node, "integration_code", null);
        _notificationKey = HdXmlUtils.GetString(node, "notification_key", null);
        _touchPointName = HdXmlUtils.GetString(node, "touch_point_name", null);
    }

    public override void Initialize()
    {
        if (!Enabled)
            return;

        TrialPay.onOfferwallClosed += OnOfferwallClosed;
        TrialPay.onReward += OnReward;
        // Subscribing first means callbacks raised from Init onward reach this plugin.
        TrialPay.Init(_integrationCode, true);
        AddMessage(string.Format("Initialized."));
    }

    public override void DebugPrint()
    {
        if (!Enabled)
            return;

        AddMessage(string.Format("Touch Point Name: {0}", _touchPointName));
        AddMessage(string.Format("Notification Key: {0}", _notificationKey));
        AddMessage(string.Format("Integration Code: {0}", _integrationCode));
    }
    
    public void OpenOfferWall()
    {
        if (!Enabled)
            return;

        // Blocks a second open while one is showing, and the flag is cleared only by
        // OnOfferwallClosed.
        if (_offerwallOpen)
        {
            AddMessage("Offer wall already opened.");
            return;
        }

        _offerwallOpen = true;
        TrialPay.OpenOfferwall();
        Singleton<HdPlatform>.Instance.PauseAllSounds();
        AddMessage("Opened offer wall.");
    }

    // Event Listeners
    //
    private void OnOfferwallClosed()
    {
        AddMessage("Closed offer wall.");
        _offerwallOpen = false;
        Singleton<HdPlatform>.Instance.UnpauseAllSounds();

        // The placement goes through PluginUtils.ShowPlacement, so tutorial suppression rules
        // apply to it.
        PluginUtils.ShowPlacement("tj_closed");
    }

    private void OnReward(uint reward)
    {
        AddMessage(String.Format("Received reward {0}.", reward));

        PlayerClientProfile playerProfile = Main.Instance.playerProfile;
        // The uint reward is cast to int for the profile, and the profile is saved right after
        // crediting, before any popup is built.
        playerProfile.AddHardCurrency((int)reward, PlayerClientProfile.EconomyType.TrialPay, "Reward", "Reward", false);
        playerProfile.Save();

        PopUpTwoButton popup = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
        popup.SetDelegates(OnPopupOk, null, null, null);
        popup.SetTitle(LocaleManager.GetString("trial_pay_reward_title"));

        // The localized text is a format string whose {0} receives the reward amount, such as 50.
        string text = String.Format(LocaleManager.GetString("trial_pay_reward_text"), reward);
        popup.SetUserText(text);
    }

    private void OnPopupOk(System.Object userData)
    {
        // Pressing OK closes the reward popup through DestroyTOS.
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    // Member Data
    //
    private string _touchPointName;
    private string _integrationCode;
    private string _notificationKey;

    private bool _offerwallOpen;
}
