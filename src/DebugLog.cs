/*
 * The categories of the game's debug log (Type), named by each plugin. Initialize runs once from
 * Main's debug start-up.
 */
public class DebugLog
{
	public enum Type
	{
		Network,
		Advertizing
	}

	private bool mInitialised = false;

	public void Initialize()
	{
		if (mInitialised)
		{
			return;
		}
		mInitialised = true;
		HdDebug.Log("DebugLog initialised.");
	}
}
