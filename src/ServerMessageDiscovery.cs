using System.Collections.Generic;

/*
 * Asks the discovery service where the game's services are; the reply's string fields come back as a
 * dictionary (urlService among them).
 */
public class ServerMessageDiscovery : ServerMessage
{
	private string mGameSecret;
	private ServerMessageApi.OnDiscovery mDelegate;

	public ServerMessageDiscovery(string gameId, string gameSecret, string url, ServerMessageApi.OnDiscovery del)
		: base(url, gameId, null)
	{
		mGameSecret = gameSecret;
		mDelegate = del;
	}

	protected override Dictionary<string, object> GetBody()
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["gameSecret"] = mGameSecret;
		return body;
	}

	protected override void Finish(bool success, int status, string error, Dictionary<string, object> reply)
	{
		Dictionary<string, string> discovery = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> pair in reply)
		{
			if (pair.Value is string)
			{
				discovery[pair.Key] = (string)pair.Value;
			}
		}
		mDelegate(success, status, error, discovery);
	}
}
