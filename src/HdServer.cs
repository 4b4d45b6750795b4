/*
 * Update runs a polled state machine each frame: NoConfig until OnDataLoaded sets Discovery, then
 * Discovery, Login and LoggedIn, each sending one request whose callback advances the state or
 * calls Fail. Fail parks the client in Waiting, and when its timer runs out the client goes back
 * to Discovery, so every retry repeats discovery and login. The Log, ConsumeRefund and IAP calls
 * reuse the session and service url stored by those steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/*
 * The game's backend client. Once ChordsServerConfig.xml is loaded it asks discovery for the service
 * url, logs the player in (the player id is made once and kept in PlayerPrefs) and fetches the server
 * clock, which then runs on with real time and is fetched again every time_refresh seconds. A failed
 * step is retried after retry_time seconds; the game runs offline meanwhile. Notifications carried by
 * the login and time replies go to the handler set for their type.
 */
public class HdServer : Singleton<HdServer>
{
	public delegate void OnIapValidateReceipt(bool success, int status, string transactionId, string receipt, string error);
	public delegate void OnIapConsumeTransaction(bool success, int status, string transactionId, string error);

	/// <summary>
	/// No state leads from Waiting straight to Login; a retry always starts again at discovery.
	/// </summary>
	private enum eState
	{
		NoConfig,
		Discovery,
		Login,
		LoggedIn,
		Waiting
	}

	public event Action<bool> onLoggedIn;
	public event Action<bool, DateTime> onServerTimeChanges;

	private eState mState = eState.NoConfig;
	/// <summary>
	/// Set when a request is sent and cleared first thing in its callback; Update sends nothing
	/// meanwhile, so at most one state-machine request is out at once.
	/// </summary>
	private bool mBusy;
	/// <summary>
	/// Countdown used only in Waiting, set to mRetryTime by Fail.
	/// </summary>
	private float mTimer;
	private string mGameId;
	private string mGameSecret;
	private string mDiscoveryUrl;
	private float mRetryTime = 30f;
	private float mTimeRefresh = 300f;
	private string mServiceUrl;
	private string mSessionId;
	private string mPlayerId;
	private bool mTimeValid;
	private DateTime mServerTime;
	/// <summary>
	/// Realtime clock reading when the last server time arrived; ServerTime adds the seconds
	/// elapsed since.
	/// </summary>
	private float mTimeReceivedAt;
	private float mTimeRefreshTimer;
	private Dictionary<ServerNotificationBase.eType, Action<ServerNotificationBase>> mHandlers = new Dictionary<ServerNotificationBase.eType, Action<ServerNotificationBase>>();

	public string PlayerId
	{
		get
		{
			// Made on first read: a stored id is reused, otherwise a new 32-hex-digit GUID ("N"
			// format) is saved at once so later launches keep the same player.
			if (mPlayerId == null)
			{
				mPlayerId = PlayerPrefs.GetString("server_player_id", "");
				if (mPlayerId.Length == 0)
				{
					mPlayerId = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString("server_player_id", mPlayerId);
					PlayerPrefs.Save();
				}
			}
			return mPlayerId;
		}
	}

	public DateTime ServerTime
	{
		// Example: a reply of 12:00:00 received at realtime 100 s reads as 12:00:45 at 145 s.
		// Before any reply mServerTime is the default DateTime, so check IsTimeValid.
		get { return mServerTime.AddSeconds(Time.realtimeSinceStartup - mTimeReceivedAt); }
	}

	public bool IsLoggedIn()
	{
		return mState == eState.LoggedIn;
	}

	public bool IsTimeValid()
	{
		return mTimeValid;
	}

	// Replies are polled in Update, so no dispatcher object is needed.
	public void SetDispatcherObject(GameObject dispatcher)
	{
	}

	public void SetNotificationHandler(ServerNotificationBase.eType type, Action<ServerNotificationBase> handler)
	{
		mHandlers[type] = handler;
	}

	public void OnDataLoaded(UnityEngine.Object asset, string path, string assetId)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(((TextAsset)asset).text);
		XmlNode root = doc.DocumentElement;
		mGameId = HdXmlUtils.GetString(root, "game_id", "");
		mGameSecret = HdXmlUtils.GetString(root, "game_secret", "");
		mDiscoveryUrl = HdXmlUtils.GetString(root, "discovery_url", "");
		string discoveryOverride = Singleton<DebugSettings>.Instance.Settings.GetString("server_discovery_url").Value;
		// A non-empty debug setting takes the place of the configured discovery url.
		mDiscoveryUrl = string.IsNullOrEmpty(discoveryOverride) ? mDiscoveryUrl : discoveryOverride;
		mRetryTime = HdXmlUtils.GetFloat(root, "retry_time", mRetryTime);
		mTimeRefresh = HdXmlUtils.GetFloat(root, "time_refresh", mTimeRefresh);
		// The next Update sends discovery; loading the config again restarts the cycle from
		// discovery.
		mState = eState.Discovery;
		mTimer = 0f;
	}

	public void ApplicationEnteredForeground()
	{
		// Back in the foreground a logged-in client refetches the time on the next Update, and a
		// waiting one retries at once.
		if (mState == eState.LoggedIn)
		{
			mTimeRefreshTimer = 0f;
		}
		else if (mState == eState.Waiting)
		{
			mTimer = 0f;
		}
	}

	public void Update(float deltaTime)
	{
		// Placed before the busy check so pending messages keep being processed while a request is
		// out.
		ServerMessage.UpdatePending();
		if (mBusy)
		{
			return;
		}
		switch (mState)
		{
			case eState.Waiting:
				mTimer -= deltaTime;
				if (mTimer <= 0f)
				{
					mState = eState.Discovery;
				}
				break;
			case eState.Discovery:
				mBusy = true;
				ServerMessageApi.Discovery(mGameId, mGameSecret, mDiscoveryUrl, OnDiscovery);
				break;
			case eState.Login:
				mBusy = true;
				ServerMessageApi.Login(mGameId, mGameSecret, PlayerId, mServiceUrl, OnLogin);
				break;
			case eState.LoggedIn:
				mTimeRefreshTimer -= deltaTime;
				if (mTimeRefreshTimer <= 0f)
				{
					mBusy = true;
					// Rearmed when the request is sent, so the interval counts from the request; a
					// failed reply moves to Waiting anyway.
					mTimeRefreshTimer = mTimeRefresh;
					ServerMessageApi.ServerTime(mGameId, mSessionId, mServiceUrl, OnTime);
				}
				break;
		}
	}

	// An HdAnalytics logger: pushes each event to the backend while logged in.
	public void Log(string st1, string st2, string st3, string name, int? val, int? level, Dictionary<string, object> data)
	{
		// Events raised while not logged in are dropped, not queued.
		if (mState != eState.LoggedIn)
		{
			return;
		}
		// Copied so the caller's dictionary is left unchanged; the fixed keys below overwrite any
		// same-named entries from data.
		Dictionary<string, object> entry = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
		entry["st1"] = st1;
		entry["st2"] = st2;
		entry["st3"] = st3;
		entry["name"] = name;
		entry["value"] = val;
		entry["level"] = level;
		ServerMessageApi.AnalyticsEvent(mGameId, mSessionId, new List<object> { entry }, mServiceUrl, delegate(bool success, int status, string error) { });
	}

	public void ConsumeRefund(int refundId, ServerMessageApi.OnRefundConsumeTransaction callback)
	{
		ServerMessageApi.RefundConsumeTransaction(mGameId, mSessionId, PlayerId, refundId, mServiceUrl, callback);
	}

	public void IapValidateReceipt(string transactionId, string receipt, OnIapValidateReceipt callback)
	{
		ServerMessageApi.IapValidateReceipt(mGameId, mSessionId, receipt, mServiceUrl,
			delegate(bool success, int status, string error, string replyTransactionId, string replyReceipt)
			{
				// Reports the caller's own transactionId and receipt, not those carried by the
				// reply.
				callback(success, status, transactionId, receipt, error);
			});
	}

	public void IapConsumeTransaction(string transactionId, OnIapConsumeTransaction callback)
	{
		ServerMessageApi.IapConsumeTransaction(mGameId, mSessionId, transactionId, mServiceUrl,
			delegate(bool success, int status, string error, string replyTransactionId)
			{
				callback(success, status, transactionId, error);
			});
	}

	private void Fail(string step, int status, string error)
	{
		HdDebug.Log(string.Format("HdServer: {0} failed (status {1}, {2}); offline, retrying in {3}s.", step, status, error, mRetryTime));
		// Only a drop from LoggedIn raises onLoggedIn(false); failures before login stay silent.
		// mTimeValid stays set, so ServerTime keeps running on the last value.
		bool wasLoggedIn = mState == eState.LoggedIn;
		mState = eState.Waiting;
		mTimer = mRetryTime;
		if (wasLoggedIn && onLoggedIn != null)
		{
			onLoggedIn(false);
		}
	}

	private void OnDiscovery(bool success, int status, string error, Dictionary<string, string> discovery)
	{
		mBusy = false;
		// A reply without urlService counts as a failure; TryGetValue sets mServiceUrl to null on
		// a miss.
		if (!success || !discovery.TryGetValue("urlService", out mServiceUrl))
		{
			Fail("discovery", status, error);
			return;
		}
		mState = eState.Login;
	}

	private void OnLogin(bool success, int status, string error, List<ServerNotificationBase> notifications, string sessionId)
	{
		mBusy = false;
		if (!success)
		{
			Fail("login", status, error);
			return;
		}
		mSessionId = sessionId;
		mState = eState.LoggedIn;
		// Zero so the next Update fetches the server time straight away.
		mTimeRefreshTimer = 0f;
		HdDebug.Log("HdServer: logged in as " + PlayerId + ".");
		if (onLoggedIn != null)
		{
			// Raised before the notifications are dispatched, so listeners already see IsLoggedIn
			// as true.
			onLoggedIn(true);
		}
		Dispatch(notifications);
	}

	private void OnTime(bool success, int status, string error, List<ServerNotificationBase> notifications, DateTime? time)
	{
		mBusy = false;
		if (!success)
		{
			Fail("time", status, error);
			return;
		}
		mServerTime = time.Value;
		mTimeReceivedAt = Time.realtimeSinceStartup;
		mTimeValid = true;
		HdDebug.Log("HdServer: server time " + mServerTime.ToString("u") + ".");
		if (onServerTimeChanges != null)
		{
			onServerTimeChanges(true, mServerTime);
		}
		Dispatch(notifications);
	}

	private void Dispatch(List<ServerNotificationBase> notifications)
	{
		// Notifications whose type has no handler are skipped; each type holds one handler, and a
		// later SetNotificationHandler replaces it.
		foreach (ServerNotificationBase notification in notifications)
		{
			Action<ServerNotificationBase> handler;
			if (mHandlers.TryGetValue(notification.Type, out handler))
			{
				handler(notification);
			}
		}
	}
}
