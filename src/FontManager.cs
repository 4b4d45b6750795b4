/*
 * Loads per-language font tuning from FontData.xml and feeds it to UISysFontLabel. StartLoading
 * requests the file, and OnDataLoaded parses each language into a LanguageData holding FontData
 * entries. It then registers ApplyLocalizationParameters, so labels get no adjustment until the
 * file has loaded. Each lookup goes by the current language first, then by the font name.
 */
using System.Xml;
using System.Collections.Generic;

public class FontData
{
	private string mName;
	private float mPointScale;
	private float mGeometryScale;
	private float mHeightCorrection;

	public FontData()
	{
	}

	~FontData()
	{
	}

	public void Parse(XmlNode rootNode)
	{
        mName = HdXmlUtils.GetString(rootNode, "name", null);
        // Each scale defaults to 1.0 when its attribute is absent.
        mPointScale = HdXmlUtils.GetFloat(rootNode, "point_scale", 1.0f);
        mGeometryScale = HdXmlUtils.GetFloat(rootNode, "geom_scale", 1.0f);
        mHeightCorrection = HdXmlUtils.GetFloat(rootNode, "height_correction", 1.0f);
	}

	public string Name
	{
		get { return mName; }
	}

	public float GeometryScale
	{
		get { return mGeometryScale; }
	}

    public float PointScale
    {
        get { return mPointScale; }
    }

	public float HeightCorrection
	{
		get { return mHeightCorrection; }
	}
}

public class FontManager
{
    public delegate void OnLocalizationChanged();

	private Dictionary<string, LanguageData> mLangDataDict;

	public FontManager()
	{
		mLangDataDict = new Dictionary<string, LanguageData>();
	}

	~FontManager()
	{
	}

	public void StartLoading()
	{
		BundleManager bundleManager = BundleManager.Instance;
		string fontDataPath = GameUtils.getConfigPath("ConfigCore/FontData.xml");
		bundleManager.LoadTextAsync(fontDataPath, OnDataLoaded, BundleJob.AssetType.Config);
	}

	private void OnDataLoaded(object data, string assetPath, string assetID)
	{
		// Clearing first lets a reload replace the old entries instead of hitting duplicate keys.
		// A language id repeated within one file still makes Add throw.
		mLangDataDict.Clear();

        var asset = data as UnityEngine.TextAsset;
		var reader = new HdXmlReader(asset , assetPath);
		XmlDocument doc = reader.GetDoc();
        XmlNode root = HdXmlUtils.GetChild(doc, "languages");
		for (XmlNode child = root.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name != "language")
			    continue;

            string langId = HdXmlUtils.GetString(child, "id", null);
			LanguageData langData = new LanguageData();
			langData.Parse(child);
			mLangDataDict.Add(langId, langData);
		}

        // Registered only after the whole table is filled, so labels never see a partly parsed
        // table.
        UISysFontLabel.SetLocalizationParametersDelegate(ApplyLocalizationParameters);
	}

	/// <summary>
	/// When the current language or the font has no entry, returns false and leaves the three ref
	/// values as the caller passed them. Otherwise it overwrites all three: point_scale 1.2 with no
	/// other attributes gives 1.2, 1.0 and 1.0.
	/// </summary>
	private bool ApplyLocalizationParameters(string fontName, ref float pointScale,
        ref float geometryScale, ref float heightCorrection)
	{
        HdLocalizationManager localizationManager = Main.Instance.LocalizationManager;
		string language = localizationManager.GetLanguage();
		LanguageData langData = GetLangData(language);
		if (langData == null)
		    return false;
		FontData fontData = langData.GetFontData(fontName);
		if (fontData == null)
		    return false;
        pointScale = fontData.PointScale;
		geometryScale = fontData.GeometryScale;
		heightCorrection = fontData.HeightCorrection;
	
		return true;
	}

	private LanguageData GetLangData(string languageId)
	{
        LanguageData langData;
        if (!mLangDataDict.TryGetValue(languageId, out langData))
            return null;
        return langData;
	}
}
