/*
 * The current UTC time as the game trusts it: the backend's time once HdServer has a valid one.
 * Before that, Init(true) lets the device clock stand in; with Init(false) the time is unknown and
 * GetCurrentUTCTime gives DateTime.MinValue.
 */
using System;

public static class ServerTime
{
	private static bool sUseDeviceTimeUntilServerTime = false;

	public static void Init(bool useDeviceTimeUntilServerTime)
	{
		sUseDeviceTimeUntilServerTime = useDeviceTimeUntilServerTime;
	}

	public static DateTime GetCurrentUTCTime()
	{
		HdServer server = Singleton<HdServer>.Instance;
		if (server.IsTimeValid())
		{
			return server.ServerTime;
		}
		return sUseDeviceTimeUntilServerTime ? DateTime.UtcNow : DateTime.MinValue;
	}
}
