/*
 * The Facebook app-events plugin: purchases are logged.
 */
public class PluginFacebook : PluginBase
{
	public PluginFacebook()
		: base(DebugLog.Type.Network, "Facebook")
	{
	}

	public void LogPurchase(string productId)
	{
		if (Enabled)
			AddMessage("Purchase " + productId);
	}
}
