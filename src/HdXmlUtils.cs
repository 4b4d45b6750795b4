/*
 * Reads typed values out of XML nodes, and writes the profile's items. A key names either an
 * attribute of the node (<item id="a" value="3"/>) or a child element of the node, whose value is
 * its "value" attribute (<key value="3"/>) or else its text (<key>3</key>). A null node, or a key
 * that is neither, gives the default. Numbers are written in the invariant culture and read in it
 * (or else in the current one); bools accept True/False (any case) and 1/0. AddItem writes
 * <key>value</key>, which the readers read back.
 * Vectors and ranges are comma separated ("1,2,3", "0.5,1.5"); a range element may also carry min
 * and max attributes, and a single number is a range of one value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class HdXmlUtils
{
	private static readonly char[] kSeparators = new char[] { ',', ';' };

	public static XmlNode GetChild(XmlNode node, string name)
	{
		if (node == null || string.IsNullOrEmpty(name))
		{
			return null;
		}
		return node[name];
	}

	public static string GetAttributeValueFromNode(XmlNode node, string name, string defaultValue)
	{
		if (node == null || node.Attributes == null)
		{
			return defaultValue;
		}
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? attribute.Value : defaultValue;
	}

	public static string GetString(XmlNode node, string name)
	{
		return GetString(node, name, null);
	}

	public static string GetString(XmlNode node, string name, string defaultValue)
	{
		string value;
		return TryGetValue(node, name, out value) ? value : defaultValue;
	}

	public static int GetInt(XmlNode node, string name)
	{
		return GetInt(node, name, 0);
	}

	public static int GetInt(XmlNode node, string name, int defaultValue)
	{
		string text;
		if (!TryGetValue(node, name, out text))
		{
			return defaultValue;
		}
		int value;
		if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		float floatValue;
		if (TryParseFloat(text, out floatValue))
		{
			return (int)floatValue;
		}
		return defaultValue;
	}

	public static long GetLong(XmlNode node, string name, long defaultValue)
	{
		string text;
		long value;
		if (TryGetValue(node, name, out text) && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static float GetFloat(XmlNode node, string name)
	{
		return GetFloat(node, name, 0.0f);
	}

	public static float GetFloat(XmlNode node, string name, float defaultValue)
	{
		string text;
		float value;
		if (TryGetValue(node, name, out text) && TryParseFloat(text, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static bool GetBool(XmlNode node, string name)
	{
		return GetBool(node, name, false);
	}

	public static bool GetBool(XmlNode node, string name, bool defaultValue)
	{
		string text;
		if (!TryGetValue(node, name, out text))
		{
			return defaultValue;
		}
		text = text.Trim();
		bool value;
		if (bool.TryParse(text, out value))
		{
			return value;
		}
		if (text == "1")
		{
			return true;
		}
		if (text == "0")
		{
			return false;
		}
		return defaultValue;
	}

	public static Vector2 GetVector2(XmlNode node, string name, Vector2 defaultValue)
	{
		float[] values = GetFloats(node, name, 2);
		return values != null ? new Vector2(values[0], values[1]) : defaultValue;
	}

	public static Vector3 GetVector3(XmlNode node, string name, Vector3 defaultValue)
	{
		float[] values = GetFloats(node, name, 3);
		return values != null ? new Vector3(values[0], values[1], values[2]) : defaultValue;
	}

	public static Vector4 GetVector4(XmlNode node, string name, Vector4 defaultValue)
	{
		float[] values = GetFloats(node, name, 4);
		return values != null ? new Vector4(values[0], values[1], values[2], values[3]) : defaultValue;
	}

	public static void GetFloatRange(XmlNode node, string name, out float min, out float max)
	{
		min = 0.0f;
		max = 0.0f;
		XmlNode child = GetChild(node, name);
		string minText = GetAttributeValueFromNode(child, "min", null);
		string maxText = GetAttributeValueFromNode(child, "max", null);
		if (minText != null || maxText != null)
		{
			TryParseFloat(minText, out min);
			if (!TryParseFloat(maxText, out max))
			{
				max = min;
			}
			return;
		}
		string text;
		if (!TryGetValue(node, name, out text))
		{
			return;
		}
		string[] parts = text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length > 0 && TryParseFloat(parts[0], out min))
		{
			if (parts.Length < 2 || !TryParseFloat(parts[1], out max))
			{
				max = min;
			}
		}
	}

	public static void GetIntRange(XmlNode node, string name, out int min, out int max)
	{
		float floatMin;
		float floatMax;
		GetFloatRange(node, name, out floatMin, out floatMax);
		min = (int)floatMin;
		max = (int)floatMax;
	}

	// A child element with children gives one entry per child; otherwise the value is comma
	// separated. A missing key gives an empty array.
	public static string[] GetStringArray(XmlNode node, string name)
	{
		List<string> result = new List<string>();
		XmlNode child = GetChild(node, name);
		if (child != null && child.Attributes["value"] == null && HasChildElements(child))
		{
			for (XmlNode entry = child.FirstChild; entry != null; entry = entry.NextSibling)
			{
				if (entry.NodeType == XmlNodeType.Element)
				{
					result.Add(ElementValue(entry).Trim());
				}
			}
			return result.ToArray();
		}
		string text;
		if (TryGetValue(node, name, out text))
		{
			foreach (string part in text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries))
			{
				string trimmed = part.Trim();
				if (trimmed.Length > 0)
				{
					result.Add(trimmed);
				}
			}
		}
		return result.ToArray();
	}

	public static XmlNode AddItem(XmlNode parent, XmlDocument doc, string name, string value)
	{
		XmlNode node = doc.CreateElement(name);
		node.InnerText = value != null ? value : string.Empty;
		parent.AppendChild(node);
		return node;
	}

	public static XmlNode AddItem(XmlNode parent, XmlDocument doc, string name, int value)
	{
		return AddItem(parent, doc, name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static XmlNode AddItem(XmlNode parent, XmlDocument doc, string name, float value)
	{
		return AddItem(parent, doc, name, value.ToString("R", CultureInfo.InvariantCulture));
	}

	// Private.

	private static bool TryGetValue(XmlNode node, string name, out string value)
	{
		value = null;
		if (node == null || string.IsNullOrEmpty(name))
		{
			return false;
		}
		XmlNode child = node[name];
		if (child != null)
		{
			value = ElementValue(child);
			return true;
		}
		if (node.Attributes != null)
		{
			XmlAttribute attribute = node.Attributes[name];
			if (attribute != null)
			{
				value = attribute.Value;
				return true;
			}
		}
		return false;
	}

	private static string ElementValue(XmlNode element)
	{
		XmlAttribute valueAttribute = element.Attributes != null ? element.Attributes["value"] : null;
		return valueAttribute != null ? valueAttribute.Value : element.InnerText;
	}

	private static bool HasChildElements(XmlNode node)
	{
		for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.NodeType == XmlNodeType.Element)
			{
				return true;
			}
		}
		return false;
	}

	private static bool TryParseFloat(string text, out float value)
	{
		value = 0.0f;
		if (text == null)
		{
			return false;
		}
		// Some writers format with the current culture (string.Format), so that is tried second.
		return float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
			|| float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value);
	}

	// The element's x/y/z/w attributes, or its comma separated value; null when absent or short.
	private static float[] GetFloats(XmlNode node, string name, int count)
	{
		string[] axes = { "x", "y", "z", "w" };
		XmlNode child = GetChild(node, name);
		if (child != null && child.Attributes["x"] != null)
		{
			float[] fromAttributes = new float[count];
			for (int i = 0; i < count; ++i)
			{
				TryParseFloat(GetAttributeValueFromNode(child, axes[i], null), out fromAttributes[i]);
			}
			return fromAttributes;
		}
		string text;
		if (!TryGetValue(node, name, out text))
		{
			return null;
		}
		string[] parts = text.Split(kSeparators, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < count)
		{
			return null;
		}
		float[] values = new float[count];
		for (int i = 0; i < count; ++i)
		{
			if (!TryParseFloat(parts[i], out values[i]))
			{
				return null;
			}
		}
		return values;
	}
}
