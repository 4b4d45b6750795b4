using System.Collections.Generic;

/*
 * The GoAnalytics plugin: events from HdAnalytics are logged once Start has been called; earlier ones
 * are queued and logged at Start.
 */
public class PluginGoAnalytics : PluginBase
{
	private bool mStarted;
	private List<string> mQueued = new List<string>();

	public PluginGoAnalytics()
		: base(DebugLog.Type.Network, "GoAnalytics")
	{
	}

	public void Start()
	{
		mStarted = true;
		foreach (string line in mQueued)
		{
			AddMessage(line);
		}
		mQueued.Clear();
	}

	public void Log(string st1, string st2, string st3, string name, int? val, int? level, Dictionary<string, object> data)
	{
		if (!Enabled)
			return;

		string line = string.Format("Event {0}.{1}.{2} {3} value:{4} level:{5}", st1, st2, st3, name, val, level);
		if (mStarted)
		{
			AddMessage(line);
		}
		else
		{
			mQueued.Add(line);
		}
	}
}
