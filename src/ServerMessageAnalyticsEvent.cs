using System.Collections.Generic;

/*
 * Pushes a list of analytics events to the backend.
 */
public class ServerMessageAnalyticsEvent : ServerMessage
{
	private string mGameId;
	private string mSessionId;
	private List<object> mEvents;
	private ServerMessageApi.OnAnalyticsEvent mDelegate;

	public ServerMessageAnalyticsEvent(string gameId, string sessionId, List<object> events, string url, ServerMessageApi.OnAnalyticsEvent del)
		: base(url)
	{
		mGameId = gameId;
		mSessionId = sessionId;
		mEvents = events;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["gameId"] = mGameId;
		body["sessionId"] = mSessionId;
		body["events"] = mEvents;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		mDelegate(success, status, error);
	}
}
