/*
 * The Nanigans install-tracking plugin: purchases and the tutorial's end are reported.
 */
public class PluginNanigans : PluginBase
{
	public PluginNanigans()
		: base(DebugLog.Type.Network, "Nanigans")
	{
	}

	public void TrackPurchase(string productId)
	{
		if (Enabled)
			AddMessage("Purchase " + productId);
	}

	public void TrackTutorialComplete()
	{
		if (Enabled)
			AddMessage("Tutorial complete.");
	}
}
