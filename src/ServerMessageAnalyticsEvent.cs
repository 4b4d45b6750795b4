/*
 * Sends its event list under "events", with the game and session ids that ServerMessage adds. Only
 * success, status and error reach the delegate; the rest of the reply is dropped. The list is kept
 * by reference and serialised when Send runs.
 */
using System.Collections.Generic;

/*
 * Pushes a list of analytics events to the backend.
 */
public class ServerMessageAnalyticsEvent : ServerMessage
{
	private List<object> mEvents;
	private ServerMessageApi.OnAnalyticsEvent mDelegate;

	public ServerMessageAnalyticsEvent(string gameId, string sessionId, List<object> events, string url, ServerMessageApi.OnAnalyticsEvent del)
		: base(url, gameId, sessionId)
	{
		mEvents = events;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["events"] = mEvents;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		mDelegate(success, status, error);
	}
}
