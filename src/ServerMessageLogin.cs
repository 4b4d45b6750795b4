/*
 * Sends the secret key and player id with no session id, because the session is what this call
 * creates. The reply's "sessionId" and its notifications list go to the delegate.
 */
using System.Collections.Generic;

/*
 * Logs the player in; the reply gives the session id the other calls take, and may carry notifications.
 */
public class ServerMessageLogin : ServerMessage
{
	private string mSecretKey;
	private string mPlayerId;
	private ServerMessageApi.OnLogin mDelegate;

	public ServerMessageLogin(string gameId, string secretKey, string playerId, string url, ServerMessageApi.OnLogin del)
		: base(url, gameId, null)
	{
		mSecretKey = secretKey;
		mPlayerId = playerId;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["secretKey"] = mSecretKey;
		body["playerId"] = mPlayerId;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		string sessionId;
		HdUtils.GetObjectDictValue<string>(reply, "sessionId", out sessionId);
		// Success needs both status 0 and a non-empty sessionId, so a status-0 reply without an id
		// still reports failure.
		mDelegate(success && !string.IsNullOrEmpty(sessionId), status, error, ReadNotifications(reply), sessionId);
	}
}
