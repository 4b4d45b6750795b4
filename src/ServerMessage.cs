using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;
using UnityEngine;

/*
 * One request to the game's backend: Send posts the message's fields as a JSON object over WWW, and
 * once the reply is in, Finish hands the reply's fields to the message's delegate. Every reply carries
 * "status" (0 is success) and "error"; login and time replies may carry "notifications". Pending
 * messages are polled by UpdatePending, which HdServer calls every frame.
 */
public abstract class ServerMessage
{
	private static List<ServerMessage> sPending = new List<ServerMessage>();

	private string mUrl;
	private string mGameId;
	private string mSessionId;
	private WWW mRequest;

	// Every request names the game; all but discovery and login also name the session (null for those two).
	protected ServerMessage(string url, string gameId, string sessionId)
	{
		mUrl = url;
		mGameId = gameId;
		mSessionId = sessionId;
	}

	protected abstract Dictionary<string, object> GetBody();

	protected abstract void Finish(bool success, int status, string error, Dictionary<string, object> reply);

	public void Send()
	{
		Dictionary<string, object> body = GetBody();
		body["gameId"] = mGameId;
		if (mSessionId != null)
		{
			body["sessionId"] = mSessionId;
		}
		StringWriter text = new StringWriter();
		new JsonWriter(text).Write(body);
		Hashtable headers = new Hashtable();
		headers["Content-Type"] = "application/json";
		mRequest = new WWW(mUrl, Encoding.UTF8.GetBytes(text.ToString()), headers);
		sPending.Add(this);
	}

	public static void UpdatePending()
	{
		for (int i = sPending.Count - 1; i >= 0; i--)
		{
			ServerMessage message = sPending[i];
			if (message.mRequest.isDone)
			{
				sPending.RemoveAt(i);
				message.Complete();
			}
		}
	}

	private void Complete()
	{
		Dictionary<string, object> reply = null;
		string error = mRequest.error;
		if (string.IsNullOrEmpty(error))
		{
			try
			{
				reply = new JsonReader(mRequest.text).Deserialize() as Dictionary<string, object>;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
		mRequest.Dispose();
		if (reply == null)
		{
			Finish(false, -1, string.IsNullOrEmpty(error) ? "no reply" : error, new Dictionary<string, object>());
			return;
		}
		int status;
		string replyError;
		HdUtils.GetObjectDictValue<int>(reply, "status", out status);
		HdUtils.GetObjectDictValue<string>(reply, "error", out replyError);
		Finish(status == 0, status, replyError, reply);
	}

	protected static List<ServerNotificationBase> ReadNotifications(Dictionary<string, object> reply)
	{
		List<ServerNotificationBase> notifications = new List<ServerNotificationBase>();
		object list;
		if (!reply.TryGetValue("notifications", out list) || !(list is IEnumerable))
		{
			return notifications;
		}
		foreach (object entry in (IEnumerable)list)
		{
			Dictionary<string, object> data = entry as Dictionary<string, object>;
			string kind;
			if (data == null || !HdUtils.GetObjectDictValue<string>(data, "notification", out kind))
			{
				continue;
			}
			ServerNotificationBase notification = ServerNotificationBase.CreateFromType(kind);
			if (notification != null && notification.Parse(data))
			{
				notifications.Add(notification);
			}
		}
		return notifications;
	}
}
