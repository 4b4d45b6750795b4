using System.Collections.Generic;

/*
 * The Kontagent analytics plugin: HdAnalytics hands every event to Log, and purchases are reported
 * for revenue tracking.
 */
public class PluginKontagent : PluginBase
{
	public PluginKontagent()
		: base(DebugLog.Type.Network, "Kontagent")
	{
	}

	public override void Initialize()
	{
		if (!Enabled)
			return;

		Zenmetor.Plugins.AStats.Kontagent.Init();
		AddMessage("Initialized.");
	}

	public void Log(string st1, string st2, string st3, string name, int? val, int? level, Dictionary<string, object> data)
	{
		if (!Enabled)
			return;

		AddMessage(string.Format("Event {0}.{1}.{2} {3} value:{4} level:{5}", st1, st2, st3, name, val, level));
	}

	public void RevenueTracking(string productId)
	{
		if (!Enabled)
			return;

		AddMessage("Revenue " + productId);
	}
}
