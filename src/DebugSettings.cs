/// <summary>
/// Holds one Settings object, created and filled from "Debug/DebugSettings.xml" only when
/// Initialize is called; until then the Settings property returns null.
/// </summary>
public class DebugSettings : Singleton<DebugSettings>
{
    private Settings settings;

    public DebugSettings()
    {
    }

    public void Initialize()
    {
        this.settings = new Settings();
        this.settings.Load("Debug/DebugSettings.xml");
    }

    ~DebugSettings()
    {
    }

    public Settings Settings
    {
        get
        {
            return this.settings;
        }
    }
}
