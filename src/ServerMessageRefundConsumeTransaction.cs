/*
 * Sends the player id and the integer refund id. The refund id goes back to the delegate with
 * success, status and error, so each reply can be matched to its refund. The rest of the reply
 * body is ignored.
 */
using System.Collections.Generic;

/*
 * Marks a customer-care refund as consumed on the backend, so it is not notified again.
 */
public class ServerMessageRefundConsumeTransaction : ServerMessage
{
	private string mPlayerId;
	private int mRefundId;
	private ServerMessageApi.OnRefundConsumeTransaction mDelegate;

	public ServerMessageRefundConsumeTransaction(string gameId, string sessionId, string playerId, int refundId, string url, ServerMessageApi.OnRefundConsumeTransaction del)
		: base(url, gameId, sessionId)
	{
		mPlayerId = playerId;
		mRefundId = refundId;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["playerId"] = mPlayerId;
		body["refundId"] = mRefundId;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		mDelegate(success, status, error, mRefundId);
	}
}
