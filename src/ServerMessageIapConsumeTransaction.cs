/*
 * Sends the transaction id under "transactionId". Whatever the outcome, that same id goes back to
 * the delegate along with success, status and error, so the caller can tell which consume finished
 * without reading the reply.
 */
using System.Collections.Generic;

/*
 * Marks a validated purchase transaction as consumed on the backend.
 */
public class ServerMessageIapConsumeTransaction : ServerMessage
{
	private string mTransactionId;
	private ServerMessageApi.OnIapConsumeTransaction mDelegate;

	public ServerMessageIapConsumeTransaction(string gameId, string sessionId, string transactionId, string url, ServerMessageApi.OnIapConsumeTransaction del)
		: base(url, gameId, sessionId)
	{
		mTransactionId = transactionId;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["transactionId"] = mTransactionId;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		mDelegate(success, status, error, mTransactionId);
	}
}
