// Stand-in for JsonFx's JsonWriter: writes a value as JSON text through System.Text.Json (public fields
// included, as JsonFx writes them).
using System;
using System.IO;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };
		private readonly TextWriter mOutput;

		public JsonWriter(TextWriter output)
		{
			mOutput = output;
		}

		public void Write(object value)
		{
			mOutput.Write(value == null ? "null" : JsonSerializer.Serialize(value, value.GetType(), sOptions));
		}
	}
}
