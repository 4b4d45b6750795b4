/*
 * Holds one language's font tuning, parsed from its fonts child into FontData entries keyed by
 * font name.
 */
using System.Xml;
using System.Collections.Generic;

public class LanguageData
{
	private Dictionary<string, FontData> mFontDataDict;

	public LanguageData()
	{
		mFontDataDict = new Dictionary<string, FontData>();
	}

	public void Parse(XmlNode rootNode)
	{
        XmlNode fonts = HdXmlUtils.GetChild(rootNode, "fonts");
		for (XmlNode child = fonts.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name != "font")
				continue;

			FontData fontData = new FontData();
			fontData.Parse(child);

			// The font name is the key, so a font with no name attribute, or with a repeated name,
			// makes Add throw.
			mFontDataDict.Add(fontData.Name, fontData);
		}
	}

	public FontData GetFontData(string fontName)
	{
        FontData fontData;
        if (!mFontDataDict.TryGetValue(fontName, out fontData))
            return null;
        return fontData;
	}
}
