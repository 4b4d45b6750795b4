/*
 * The rate-the-game prompt plugin: SetReady gives it the localised texts of the prompt.
 */
public class PluginAppirater : PluginBase
{
	public PluginAppirater()
		: base(DebugLog.Type.Advertizing, "Appirater")
	{
	}

	public void SetReady(string title, string message, string yes, string no, string later)
	{
		AddMessage("Ready: " + title);
	}
}
