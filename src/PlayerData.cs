/*
 * Holds per-player numeric and string values in two arrays indexed by the ordinals of two enum
 * types, and converts them to and from XML. The constructor sizes both arrays from the enum member
 * counts and then clears them. Getters and setters map an enum value to its array slot through
 * HdUtils. createXmlNode writes a "data" element with "uint" and "str" sections, one child per
 * enum name. The load methods clear every value before reading that same shape back, skipping
 * unknown names and unparsable numbers.
 */
using System;
using System.Xml;

public class PlayerData<eUint, eStr>
	where eUint : struct, IConvertible
	where eStr : struct, IConvertible
{
	public PlayerData()
	{
		// initialize must run first because reset clears the arrays that initialize allocates.
		initialize();
		reset();
	}

	public void reset()
	{
		// After clearing, numbers read 0 and strings read null until set or loaded.
		Array.Clear(mUintData, 0, mUintData.Length);
		Array.Clear(mStrData, 0, mStrData.Length);
	}

	public void debugPrint(string prefix)
	{
		for (int i = 0; i < mUintCount; ++i)
		{
			eUint cur;
			HdUtils.intToEnum<eUint>(i, out cur);
			addMessage(string.Format("{0} {1}: {2}\n", prefix, cur.ToString(), mUintData[i]));
		}
		for (int i = 0; i < mStrCount; ++i)
		{
			eStr cur;
			HdUtils.intToEnum<eStr>(i, out cur);
			addMessage(string.Format("{0} {1}: {2}\n", prefix, cur.ToString(), mStrData[i]));
		}
	}

	public uint getUint(eUint which)
	{
		return mUintData[HdUtils.enumToInt<eUint>(which)];
	}

	public void setUint(eUint which, uint value)
	{
		mUintData[HdUtils.enumToInt<eUint>(which)] = value;
	}

	public string getStr(eStr which)
	{
		return mStrData[HdUtils.enumToInt<eStr>(which)];
	}

	public void setStr(eStr which, string value)
	{
		mStrData[HdUtils.enumToInt<eStr>(which)] = value;
	}

	public void addToUint(eUint which, uint value)
	{
		mUintData[HdUtils.enumToInt<eUint>(which)] += value;
	}

	public void subtractFromUint(eUint which, uint value)
	{
		// In the default unchecked context a result below zero wraps, e.g. 3 minus 5 yields
		// 4294967294.
		mUintData[HdUtils.enumToInt<eUint>(which)] -= value;
	}

	// XML.

	public XmlNode createXmlNode(XmlDocument xmlDoc)
	{
		XmlNode xmlRootNode = xmlDoc.CreateElement("data");
		XmlNode xmlUints = xmlDoc.CreateElement("uint");
		XmlNode xmlStrings = xmlDoc.CreateElement("str");

		xmlRootNode.AppendChild(xmlUints);
		xmlRootNode.AppendChild(xmlStrings);

		// Assume the enum starts at zero and auto-increments to enum end.
		for (int i = 0; i < mUintCount; ++i)
		{
			eUint cur;
			HdUtils.intToEnum<eUint>(i, out cur);
			string name = cur.ToString();
			XmlNode curUint = xmlDoc.CreateElement(name);
			curUint.InnerText = mUintData[i].ToString();
			xmlUints.AppendChild(curUint);
		}
		for (int i = 0; i < mStrCount; ++i)
		{
			eStr cur;
			HdUtils.intToEnum<eStr>(i, out cur);
			string name = cur.ToString();
			XmlNode curStr = xmlDoc.CreateElement(name);
			curStr.InnerText = mStrData[i];
			xmlStrings.AppendChild(curStr);
		}

		return xmlRootNode;
	}

	public void loadFromXml(XmlDocument xmlDoc)
	{
		reset();

		// The document root must be a "profile" element whose "data" child has the shape that
		// createXmlNode produces.
		XmlNode xmlProfile	= xmlDoc["profile"];
		XmlNode xmlData		= xmlProfile["data"];
		parseObjects(xmlData);
	}

	public void loadFromXmlNode(XmlNode node)
	{
		// Clearing first means entries absent from the node read as 0 or null instead of keeping
		// earlier values.
		reset();

		parseObjects(node);
	}

	// Accessors.

	public int uintCount
	{
		get { return mUintCount; }
	}

	public int strCount
	{
		get { return mStrCount; }
	}

	// Private.

	private void addMessage(string message)
	{
	}

	private void initialize()
	{
		// The counts are fixed at construction and bound every index used by the accessors.
		mUintCount	= HdUtils.enumCount<eUint>();
		mStrCount	= HdUtils.enumCount<eStr>();
		mUintData	= new uint[mUintCount];
		mStrData	= new string[mStrCount];
	}

	private void parseObjects(XmlNode node)
	{
		for (XmlNode objectNode = node.FirstChild; objectNode != null; objectNode = objectNode.NextSibling)
		{
			// Section names are lowercased, so "UINT" also selects parseUints; other children are
			// ignored.
			string name = objectNode.Name.ToLower();
			if (name == "uint")
				parseUints(objectNode);
			else if (name == "str")
				parseStrings(objectNode);
		}
	}

	private void parseUints(XmlNode node)
	{
		for (XmlNode numberNode = node.FirstChild; numberNode != null; numberNode = numberNode.NextSibling)
		{
			eUint what;
			string name = numberNode.Name;
			// An unmatched name leaves every slot untouched, and addMessage does nothing with the
			// text.
			bool ok = HdUtils.stringToEnum<eUint>(name, out what);
			if (!ok)
				addMessage(string.Format("Could not find {0}.", name));
			else
			{
				string value = numberNode.InnerText;
				uint number = 0;
				// Negative, decimal, empty or too-large text fails here, so the slot keeps its
				// reset value of 0.
				ok = uint.TryParse(value, out number);
				if (!ok)
					addMessage(string.Format("Could not parse value for {0}.", what));
				else
					setUint(what, number);
			}
		}
	}
	
	private void parseStrings(XmlNode node)
	{
		for (XmlNode stringNode = node.FirstChild; stringNode != null; stringNode = stringNode.NextSibling)
		{
			eStr what;
			string name = stringNode.Name;
			bool ok = HdUtils.stringToEnum<eStr>(name, out what);
			if (!ok)
				addMessage(string.Format("Could not find {0}.", name));
			else
			{
				// Text is stored verbatim, so an empty element yields an empty string rather than
				// null.
				string value = stringNode.InnerText;
				setStr(what, value);
			}
		}
	}

	// Variables.

	private uint[]		mUintData;
	private string[]	mStrData;
	private int			mUintCount;
	private int			mStrCount;
}
