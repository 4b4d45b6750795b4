// Stand-in for the maker's logging plugin Zenmetor.Plugins.ALogging: the handler base that the game's own
// handlers derive from, and the record it formats.
using System;

namespace Zenmetor.Plugins.ALogging
{
	public static class Logging
	{
		public struct LogRecord
		{
			public string LoggerName;
			public string Level;
			public string Message;
			public DateTime Time;
		}

		public abstract class HandlerBase
		{
			public abstract void Emit(ref LogRecord record);

			protected string Format(ref LogRecord record)
			{
				return string.Format("{0:HH:mm:ss} [{1}] {2}: {3}", record.Time, record.LoggerName, record.Level, record.Message);
			}
		}
	}
}
