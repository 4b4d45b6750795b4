// Stand-in for the maker's push plugin Zenmetor.PushNotifications.PushNotifications: local notifications are
// accepted, kept and handed back once their fire date has passed; there is no push service on this machine,
// so remote registration answers with an error and no remote notification ever arrives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.PushNotifications
{
	public class PushNotifications
	{
		public interface ILocalNotification
		{
			DateTime fireDate { get; set; }
			string alertBody { get; set; }
			string alertAction { get; set; }
			int applicationIconBadgeNumber { get; set; }
			IDictionary userInfo { get; }
		}

		public interface IRemoteNotification
		{
			string alertBody { get; }
			bool hasAction { get; }
			IDictionary userInfo { get; }
		}

		private class LocalNotification : ILocalNotification
		{
			private readonly Hashtable mUserInfo = new Hashtable();

			public DateTime fireDate { get; set; }
			public string alertBody { get; set; }
			public string alertAction { get; set; }
			public int applicationIconBadgeNumber { get; set; }
			public IDictionary userInfo { get { return mUserInfo; } }
		}

		private static PushNotifications sInstance;

		private readonly List<ILocalNotification> mScheduled = new List<ILocalNotification>();
		private readonly List<ILocalNotification> mReceived = new List<ILocalNotification>();
		private readonly List<IRemoteNotification> mRemote = new List<IRemoteNotification>();
		private string mRegistrationError;

		public static PushNotifications GetInstance()
		{
			if (sInstance == null)
			{
				sInstance = new PushNotifications();
			}
			return sInstance;
		}

		public void RegisterForRemoteNotificationTypes(int types, string key, string secret, object a, object b, object c)
		{
			mRegistrationError = "no push notification service on this machine";
			UnityEngine.Debug.Log("[PushNotifications] register for remote notifications: " + mRegistrationError);
		}

		public string GetRegistrationError()
		{
			return mRegistrationError;
		}

		public string GetDeviceToken()
		{
			return null;
		}

		/// <summary>
		/// The badge number is dropped here; on iOS it would appear on the app icon.
		/// </summary>
		public void SetBadgeNumber(int number)
		{
		}

		public ILocalNotification CreateLocalNotification()
		{
			return new LocalNotification();
		}

		public void ScheduleLocalNotification(ILocalNotification notification)
		{
			mScheduled.Add(notification);
			UnityEngine.Debug.Log("[PushNotifications] scheduled local notification at " + notification.fireDate + ": " + notification.alertBody);
		}

		public void CancelAllLocalNotifications()
		{
			mScheduled.Clear();
		}

		// Moves the scheduled notifications whose time has come to the received list.
		private void Deliver()
		{
			DateTime now = DateTime.UtcNow;
			for (int i = 0; i < mScheduled.Count; )
			{
				if (mScheduled[i].fireDate <= now)
				{
					mReceived.Add(mScheduled[i]);
					mScheduled.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}

		public int GetLocalNotificationCount()
		{
			// Due notifications move to the received list only here, so the count must be read
			// before GetLocalNotification. On iOS they reach the app when they fire, with no query
			// needed.
			Deliver();
			return mReceived.Count;
		}

		public ILocalNotification GetLocalNotification(int index)
		{
			return mReceived[index];
		}

		public void ClearLocalNotifications()
		{
			mReceived.Clear();
		}

		public int GetRemoteNotificationCount()
		{
			return mRemote.Count;
		}

		public IRemoteNotification GetRemoteNotification(int index)
		{
			return mRemote[index];
		}

		public void ClearRemoteNotifications()
		{
			mRemote.Clear();
		}
	}
}
