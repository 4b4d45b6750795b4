/*
 * Sends an empty body, so only the game and session ids go out. The parsed time and any
 * notifications in the reply go to the delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/*
 * Asks the backend for its clock (UTC, ISO 8601 in "time"); the reply may carry notifications.
 */
public class ServerMessageTime : ServerMessage
{
	private ServerMessageApi.OnTime mDelegate;

	public ServerMessageTime(string gameId, string sessionId, string url, ServerMessageApi.OnTime del)
		: base(url, gameId, sessionId)
	{
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		string text;
		DateTime parsed;
		DateTime? time = null;
		// AssumeUniversal reads a time with no zone as UTC, and AdjustToUniversal converts one
		// with an offset. A "+02:00" time therefore comes back two hours earlier, as UTC. A
		// missing or unparseable time leaves time null, which turns success false.
		if (HdUtils.GetObjectDictValue<string>(reply, "time", out text) &&
			DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed))
		{
			time = parsed;
		}
		mDelegate(success && time.HasValue, status, error, ReadNotifications(reply), time);
	}
}
