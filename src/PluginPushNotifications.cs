/*
 * Wraps the push-notification library as a plugin. Parse reads the key and secret from the "live"
 * child of its config node, and Initialize registers for remote notifications with them and starts
 * waiting for a device token. Update runs every tick: it polls for that token or a registration
 * error, and outside fight scenes, once assets are loaded, it drains, logs and clears the queued
 * local and remote notifications and resets the badge. Local notifications created here carry an
 * ascending badge number, which CancelAllLocalNotifications resets. Every entry point except Parse
 * and the constructor returns at once while the plugin is disabled.
 */
using System.Xml;
using System;

using UnityEngine;

using Zenmetor;
using Zenmetor.PushNotifications;

public class PluginPushNotifications : PluginBase
{
    // Constructor/Destructor
    //
    public PluginPushNotifications()
        : base(DebugLog.Type.Network, "PushNotifications")
    {
        // Holds the badge number given to the most recently scheduled local notification.
        _localNotificationCount = 0;
    }
    
    ~PluginPushNotifications()
    {
    }

    // PluginBase Overrides
    //
    public override void Parse(XmlNode node)
    {
        base.Parse(node);

        string modeName = "live";
        // Only the "live" child is read, and the key and secret fall back to null when missing.
        XmlNode child = HdXmlUtils.GetChild(node, modeName);
        _key = HdXmlUtils.GetString(child, "key", null);
        _secret = HdXmlUtils.GetString(child, "secret", null);
    }

    public override void Initialize()
    {
        if (!Enabled)
            return;

        int types = 3;

        // Update polls for the outcome of this registration while _waitingForDeviceToken is true.
        PushNotifications.GetInstance().RegisterForRemoteNotificationTypes(types, _key, _secret, null, null, null);
        AddMessage(string.Format("Initialized."));

        _waitingForDeviceToken = true;
    }

    public void CancelAllLocalNotifications()
    {
        if (!Enabled)
            return;

        // Resetting the counter makes the next CreateLocalNotification use badge 1 again.
        _localNotificationCount = 0;

        PushNotifications.GetInstance().CancelAllLocalNotifications();

        // Badge count must be increased before it can be decreased otherwise no notification is removed from the bar
        PushNotifications.GetInstance().SetBadgeNumber(1);
        PushNotifications.GetInstance().SetBadgeNumber(0);
    }

    public void CreateLocalNotification(string alertAction, string bodyText, int secondsFromNow)
    {
        if (!Enabled)
            return;

        PushNotifications.ILocalNotification local = PushNotifications.GetInstance().CreateLocalNotification();
        // The fire time is computed in UTC from the moment of the call, so secondsFromNow 3600
        // fires one hour later, and a negative value gives a time already past.
        local.fireDate = DateTime.UtcNow.AddSeconds(secondsFromNow);
        local.alertBody = bodyText;
        local.alertAction = alertAction;
        // Pre-increment means the first notification after a reset gets badge 1, the second gets
        // 2, and so on.
        local.applicationIconBadgeNumber = ++_localNotificationCount;
        PushNotifications.GetInstance().ScheduleLocalNotification(local);

        AddMessage(string.Format("Created local notification. Action:{0} Body:{1} Seconds:{2}.", alertAction, bodyText, secondsFromNow));
    }

    public override void Update(float deltaTime)
    {
        if (!Enabled)
            return;

        if (_waitingForDeviceToken)
        {
            string error = PushNotifications.GetInstance().GetRegistrationError();
            // A null error means no failure so far. The token may still be empty, in which case
            // waiting continues on the next Update.
            if (error == null)
            {
                _deviceToken = PushNotifications.GetInstance().GetDeviceToken();
                if (!string.IsNullOrEmpty(_deviceToken))
                {
                    AddMessage(string.Format("Device token: {0}", _deviceToken));
                    _waitingForDeviceToken = false;
                }
            }
            else
            {
                AddMessage(string.Format("Failed to register device token. Error: {0}", error));
                // After an error, polling stops and the device token stays unset.
                _waitingForDeviceToken = false;
            }
        }

        GameMode currentMode = Main.Instance.CurrentGameMode;
        if (currentMode != null)
        {
            // Notification handling is deferred during fight scenes and while assets load, and the
            // queues stay untouched until a later Update. A null current mode does not block it.
            if (currentMode.Mode == GameMode.eMode.FightScene || currentMode.AllAssetLoaded == false)
                return;
        }

        // The badge is reset on every eligible tick, even when nothing is pending.
        PushNotifications.GetInstance().SetBadgeNumber(0);

        // Local Notifications
        //
        int localCount = PushNotifications.GetInstance().GetLocalNotificationCount();
        if (localCount > 0)
        {
            for (int i = 0; i < localCount; ++i)
            {
                PushNotifications.ILocalNotification local = PushNotifications.GetInstance().GetLocalNotification(i);
                AddMessage(String.Format("Received local: body:{0} action:{1} date:{2}.", local.alertBody, local.alertAction, local.fireDate));

                // The index only numbers the logged userInfo entries.
                int index = 0;
                foreach (object key in local.userInfo.Keys)
                    AddMessage(String.Format(" - index:{0} key:{1} value:{2}.", index++, key, local.userInfo[key]));
            }

            // Clearing after the loop stops the same notifications from being logged again on the
            // next tick.
            PushNotifications.GetInstance().ClearLocalNotifications();
        }

        // Remote Notifications
        //
        int remoteCount = PushNotifications.GetInstance().GetRemoteNotificationCount();
        if (remoteCount > 0)
        {
            for (int i = 0; i < remoteCount; ++i)
            {
                // Each remote notification is logged with its userInfo. Only those with hasAction
                // also raise a native alert, using a localized title and button and the
                // notification's own body.
                PushNotifications.IRemoteNotification remote = PushNotifications.GetInstance().GetRemoteNotification(i);
                AddMessage(String.Format("Received remote: body:{0} has action:{1}.", remote.alertBody, remote.hasAction));

                int index = 0;
                foreach (object key in remote.userInfo.Keys)
                    AddMessage(String.Format(" - index:{0} key:{1} value:{2}.", index++, key, remote.userInfo[key]));

                // NOTE:
                // For now, always display generic alerts for remote notifications but only actions for local notifications
                //
                if (remote.hasAction)
                    HdNativeUtils.CreateAlert(LocaleManager.GetString("notification_title"), remote.alertBody, LocaleManager.GetString("notification_button"));
            }

            PushNotifications.GetInstance().ClearRemoteNotifications();
        }

        // The badge is bumped and reset a second time only when something was drained this tick.
        if (localCount > 0 || remoteCount > 0)
        {
            // NOTE:
            // Badge count must be increased before it can be decreased otherwise no notification is removed from the bar
            PushNotifications.GetInstance().SetBadgeNumber(1);
            PushNotifications.GetInstance().SetBadgeNumber(0);

            AddMessage("Cleared the badge number.");
        }
    }

    public override void DebugPrint()
    {
        if (!Enabled)
            return;

        AddMessage(string.Format("Key: {0}", _key));
        // Only whether a secret is set is printed, never its value.
        AddMessage(string.Format("Secret: {0}", string.IsNullOrEmpty(_secret) ? "(not set)" : "(set)"));
    }

    // Member Data
    //
    private string _key;
    private string _secret;

    private string _deviceToken;

    private int _localNotificationCount;
    /// <summary>
    /// True from Initialize until a token arrives or registration reports an error.
    /// </summary>
    private bool _waitingForDeviceToken;
}
