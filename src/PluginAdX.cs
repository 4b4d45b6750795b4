/*
 * The AdX conversion-tracking plugin: purchases and the tutorial's end are reported.
 */
public class PluginAdX : PluginBase
{
	public PluginAdX()
		: base(DebugLog.Type.Advertizing, "AdX")
	{
	}

	public void TrackSuccessfulPurchase(string productId)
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
