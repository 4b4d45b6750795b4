/*
 * Constants stamped into a build. kVersion is the app version that Settings compares with the
 * "required_game_version" setting and CacheManager with the manifest's client version; fields that
 * no build machine has stamped read "unknown".
 */
public static class HdBuildInfo
{
	public const string kProjectName = "Game";
	public const string kVersion = "1.2.0.3";
	public const string kUser = "unknown";
	public const string kHost = "unknown";
	public const string kUkTime = "unknown";
	public const string kUkDate = "unknown";
	public const string kIstTime = "unknown";
	public const string kIstDate = "unknown";
	public const string kPstTime = "unknown";
	public const string kPstDate = "unknown";
	public const string kUnityVersion = "unknown";
	public const string kChangelist = "unknown";
}
