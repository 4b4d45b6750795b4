/*
 * Sends the receipt under "receipt" and reads "transactionId" from the reply. The delegate gets
 * that id together with the receipt this message sent. Success is passed on exactly as
 * ServerMessage worked it out, even when the reply has no transactionId.
 */
using System.Collections.Generic;

/*
 * Asks the backend to validate a store receipt; the reply names the validated transaction.
 */
public class ServerMessageIapValidateReceipt : ServerMessage
{
	private string mReceipt;
	private ServerMessageApi.OnIapValidateReceipt mDelegate;

	public ServerMessageIapValidateReceipt(string gameId, string sessionId, string receipt, string url, ServerMessageApi.OnIapValidateReceipt del)
		: base(url, gameId, sessionId)
	{
		mReceipt = receipt;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["receipt"] = mReceipt;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		string transactionId;
		HdUtils.GetObjectDictValue<string>(reply, "transactionId", out transactionId);
		mDelegate(success, status, error, transactionId, mReceipt);
	}
}
