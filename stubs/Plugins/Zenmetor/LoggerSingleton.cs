// Stand-in for the maker's diagnostics base LoggerSingleton<T>: one logger instance per type, named by
// SetLoggerName, writing its messages to the engine log.
using System;

public class LoggerSingleton<T> where T : class
{
	private static T sInstance;
	private static string sLoggerName = typeof(T).Name;

	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = (T)Activator.CreateInstance(typeof(T), true);
			}
			return sInstance;
		}
	}

	public static void SetLoggerName(string name)
	{
		sLoggerName = name;
	}

	public void Debug(string format, params object[] args)
	{
		string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
		UnityEngine.Debug.Log("[" + sLoggerName + "] " + text);
	}
}
