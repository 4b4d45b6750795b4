/*
 * The PlayHaven plugin: every purchase attempt is reported with its result.
 */
public class PluginPlayHaven : PluginBase
{
	public PluginPlayHaven()
		: base(DebugLog.Type.Advertizing, "PlayHaven")
	{
	}

	public void SendIapTrackingRequest(string productId, PluginIap.Result result)
	{
		if (Enabled)
			AddMessage(string.Format("Iap {0}: {1}", productId, result));
	}
}
