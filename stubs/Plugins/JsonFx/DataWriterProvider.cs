// Stand-in for JsonFx's DataWriterProvider: the media-type parsing that src/JsonFx's DataReaderProvider
// uses to pick a reader for a Content-Type header.
using System;

namespace JsonFx.Json
{
	public class DataWriterProvider
	{
		// "application/json; charset=utf-8" gives "application/json"; null or empty gives "".
		public static string ParseMediaType(string type)
		{
			if (string.IsNullOrEmpty(type))
			{
				return string.Empty;
			}
			int semicolon = type.IndexOf(';');
			return (semicolon < 0 ? type : type.Substring(0, semicolon)).Trim();
		}
	}
}
