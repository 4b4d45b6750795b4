/*
 * Passes analytics events on to any number of registered logging callbacks. Loggers subscribe and
 * unsubscribe through a multicast event, and Log calls every subscriber in turn with the same
 * arguments.
 */
using System.Collections.Generic;

public class HdAnalytics : Singleton<HdAnalytics>
{
	public delegate void LogDelegate(string st1, string st2, string st3, string name, int? val, int? level, Dictionary<string, object> data);

	private event LogDelegate mLogEvent;

	public void AddLogger(LogDelegate logger)
	{
		mLogEvent += logger;
	}

	public void RemoveLogger(LogDelegate logger)
	{
		mLogEvent -= logger;
	}

	public void Log(string st1
	                ,string st2
	                ,string st3
	                ,string name
	                ,int? val
	                ,int? level
	                ,Dictionary<string, object> data)
	{
		// An event with no subscribers is null, and invoking it would throw, so with no loggers
		// Log does nothing.
		if (mLogEvent != null)
		{
			mLogEvent(st1, st2, st3, name, val, level, data);
		}
	}
}
