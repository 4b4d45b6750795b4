// The in-game notification banner (as the challenge system posts it) slides in with its text and goes after
// its pause; a local notification that has come due is taken in on the map.
using UnityEngine;
using Xunit;
using Zenmetor.PushNotifications;

[Collection("engine")]
public class NotificationTests
{
    [Fact]
    public void BannerShowsTheMessageThenLeavesAndDueLocalNotificationsAreTakenIn()
    {
        InProcessGame.Boot();
        Steps(200);
        Singleton<HdInGameNotification>.Instance.AddNotication("new_challenges_available", false, Notification.Type.Challenges);
        Steps(30);
        Assert.Contains("NotificationPanel(Clone)/Text text \"New challenges are available!\"", UIScreenPrinter.Print());
        Steps(120);
        Assert.DoesNotContain("NotificationPanel(Clone)", UIScreenPrinter.Print());

        Singleton<PluginManager>.Instance.PushNotifications.CreateLocalNotification("Play", "Your energy is full", 0);
        Assert.Equal(1, PushNotifications.GetInstance().GetLocalNotificationCount());
        Steps(2);
        Assert.Equal(0, PushNotifications.GetInstance().GetLocalNotificationCount());
    }

    static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Step(1f / 30f);
        }
    }
}
