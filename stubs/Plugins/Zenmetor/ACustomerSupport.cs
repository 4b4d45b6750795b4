// Stand-in for the maker's customer-support plugin Zenmetor.Plugins.ACustomerSupport: there is no support
// service here, so the support page is only logged and a query finds no notifications.
using System;

namespace Zenmetor.Plugins.ACustomerSupport
{
	public class NotificationReceivedEventArgs : EventArgs
	{
		private readonly int mNotificationCount;

		public NotificationReceivedEventArgs(int notificationCount)
		{
			mNotificationCount = notificationCount;
		}

		public int NotificationCount { get { return mNotificationCount; } }
	}

	public static class CustomerSupport
	{
		public static event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

		public static int NotificationCount { get { return 0; } }

		public static void Init()
		{
			UnityEngine.Debug.Log("[CustomerSupport] Init");
		}

		public static void Launch()
		{
			UnityEngine.Debug.Log("[CustomerSupport] Launch: no support service here");
		}

		public static void QueryNotifications()
		{
			if (NotificationReceived != null)
			{
				NotificationReceived(null, new NotificationReceivedEventArgs(NotificationCount));
			}
		}
	}
}
