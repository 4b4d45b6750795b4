/// <summary>
/// Logger singleton named "App"; everything else it does comes from LoggerSingleton.
/// </summary>
public sealed class AppLogger : LoggerSingleton<AppLogger>
{
    public AppLogger()
    {
        SetLoggerName("App");
    }
}
