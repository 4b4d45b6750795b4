using System.Xml;

/*
 * Base of the game's plugin wrappers. PluginManager creates each plugin named in Plugins.xml, hands it
 * its node (Parse reads "enabled"), then calls Initialize once and Update every frame. A plugin that
 * fails to start calls Disable; its messages go to the debug log under its type and name.
 */
public class PluginBase
{
	private DebugLog.Type mType;
	private string mName;
	private bool mEnabled;

	public PluginBase(DebugLog.Type type, string name)
	{
		mType = type;
		mName = name;
	}

	public bool Enabled
	{
		get { return mEnabled; }
	}

	public virtual void Parse(XmlNode node)
	{
		mEnabled = HdXmlUtils.GetBool(node, "enabled", false);
	}

	public virtual void Initialize()
	{
	}

	public virtual void Update(float deltaTime)
	{
	}

	public virtual void DebugPrint()
	{
	}

	public void Disable()
	{
		if (mEnabled)
		{
			AddMessage("Disabled.");
		}
		mEnabled = false;
	}

	public void AddMessage(string message)
	{
		HdDebug.Log(string.Format("[{0}] {1}: {2}", mType, mName, message));
	}
}
