// Stand-in for JsonFx's JsonReader and JsonReaderSettings (the rest of JsonFx.Json is in src/JsonFx): the
// text is parsed by System.Text.Json into JsonFx's untyped shapes: objects become Dictionary<string,
// object>, arrays object[], numbers int, long or double, and strings, bools and null themselves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReaderSettings
	{
		public bool AllowNullValueTypes { get; set; }
	}

	public class JsonReader
	{
		private readonly string mText;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			mText = input;
		}

		public JsonReader(string input)
			: this(input, null)
		{
		}

		// Returns null when the text is empty.
		public object Deserialize()
		{
			if (string.IsNullOrWhiteSpace(mText))
			{
				return null;
			}
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(mText, options))
			{
				return ToObject(doc.RootElement);
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						map[property.Name] = ToObject(property.Value);
					}
					return map;
				case JsonValueKind.Array:
					List<object> items = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						items.Add(ToObject(item));
					}
					return items.ToArray();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int i;
					long l;
					if (element.TryGetInt32(out i))
					{
						return i;
					}
					if (element.TryGetInt64(out l))
					{
						return l;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
