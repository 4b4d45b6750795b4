/*
 * Loads one language's strings from an XML config into a lower-cased key table and answers lookups
 * from it. InitFromSettings fills the supported-language list, which must exist before any
 * StartLoad because language choice walks it. StartLoad picks the first preferred language that is
 * supported and asks the bundle manager for its file asynchronously; OnDataLoaded, or
 * LoadUsingData directly, parses it, hands lookup callbacks to LocaleManager and fires the
 * callbacks queued through AddOnLoadedEvent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HdLocalizationManager
{
    private static readonly string kDefaultLanguage = "en";

    public delegate void LoadedDelegate();
    public delegate void OnLocalizationChanged();

    /// <summary>
    /// Callbacks queued while no table is loaded; cleared after they run so each fires once.
    /// </summary>
    private event LoadedDelegate mLoadedEvents;

    private Dictionary<string, string> mData;
    private string mLanguage;
    private string[] mSupportedLanguages;
    private bool mIsLoaded;

    public HdLocalizationManager()
    {
        mData = new Dictionary<string, string>();
        mIsLoaded = false;
    }

    ~HdLocalizationManager()
    {
    }

    public void InitFromSettings()
    {
        // The setting is a comma-separated list whose entries are used as-is, so they must be
        // lower case with no spaces to match lower-cased requests.
        SettingsString languagesSetting = Main.Instance.Settings.GetString("supported_languages");
        if (languagesSetting != null)
        {
            string commaSeparatedLanguages = languagesSetting.Value;
            mSupportedLanguages = commaSeparatedLanguages.Split(new char[] {','});
            foreach (string l in mSupportedLanguages)
            {
                AddMessage(string.Format("Supported Language: '{0}'", l));
            }
        }
        else
        {
            mSupportedLanguages = new string[] {kDefaultLanguage};
        }
    }

    public string GetSupportedLanguage(string preferredLanguages)
    {
        // Example: "FR,de" with supported {en, de} becomes ["fr", "de"]; fr fails, so "de" is
        // returned, and with no match the result is "en".
        string[] requestedLanguages = preferredLanguages.ToLower().Split(new char[] { ',' });
        string selectedLanguage = kDefaultLanguage;
        foreach (string req in requestedLanguages)
        {
            if (IsLanguageSupported(req))
            {
                selectedLanguage = req;
                break;
            }
        }
        return selectedLanguage;
    }

    public void StartLoad(bool force)
    {
        string preferredLanguages = HdNativeUtils.PreferredLanguages();
        StartLoad(preferredLanguages, force);
    }

    public void StartLoad(string preferredLanguages, bool force)
    {
        HdDebug.Log("DDD: HdLocalizationManager.StartLoad -> Start -> " + preferredLanguages);
        AddMessage(string.Format("Preferred languages: '{0}'.", preferredLanguages));
        string language = GetSupportedLanguage(preferredLanguages);
        // Without force, asking again for the current language does nothing.
        if (force == false && language == mLanguage)
        {
            // No need to reload
            return;
        }

        mLanguage = language;
        HdDebug.Log("DDD: HdLocalizationManager.StartLoad -> Set to " + mLanguage);
        AddMessage(string.Format("Set language to: '{0}'.", mLanguage));
        BundleManager bm = BundleManager.Instance;

        // For "de" this is ConfigLocalization/Loc_de.xml, then resolved through getConfigPath.
        string path = string.Format("ConfigLocalization/Loc_{0}.xml", mLanguage);
        path = GameUtils.getConfigPath(path);

        // Cleared before the request so AddOnLoadedEvent queues callbacks until OnDataLoaded
        // finishes.
        mIsLoaded = false;
        bm.LoadTextAsync(path, OnDataLoaded, BundleJob.AssetType.Config);
    }

    public void LoadUsingData(string language, object data, string assetPath)
    {
        // There is no force flag here, so the current language is never reloaded through this
        // path.
        if (language == mLanguage)
        {
            return;
        }
        mLanguage = language;
        AddMessage(string.Format("Set language to: '{0}'.", mLanguage));

        OnDataLoaded(data, assetPath, null);
    }

    void OnDataLoaded(object data, string assetPath, string assetID)
    {
        // Null data, a non-text asset or an unreadable XML leave the previous table and loaded
        // flag as they were and queued callbacks pending.
        if (data == null)
        {
            return;
        }

        TextAsset textAsset = data as TextAsset;
        if (textAsset == null)
        {
            return;
        }

        HdXmlReader reader = new HdXmlReader(textAsset, assetPath);
        if (reader.IsOkay == false)
        {
            return;
        }

        // The old table is dropped only once the new document is known to be readable.
        mData.Clear();

        XmlDocument doc = reader.GetDoc();
        XmlNode root = HdXmlUtils.GetChild(doc, "localization");
        for (XmlNode loc = root.FirstChild; loc != null; loc = loc.NextSibling)
        {
            if (loc.Name != "key")
            {
                continue;
            }

            XmlAttributeCollection attributes = loc.Attributes;
            // Names are lower-cased to match TryToLocalize; two names differing only in case make
            // Dictionary.Add throw.
            string name = attributes["name"].Value.ToLower();
            string text = loc.InnerText;
            mData.Add(name, text);
        }

        // LocaleManager gets the pass-through lookup, which returns the key itself for a missing
        // entry, unlike Localize.
        LocaleManager.SetLocalizationCallbacks(LocalizeOrPassThrough, GetLanguage);
        LocaleManager.LoadDatabase(string.Empty);

        if (mLoadedEvents != null)
        {
            mLoadedEvents.Invoke();
            mLoadedEvents = null;
        }

        mIsLoaded = true;
    }

    public void AddOnLoadedEvent(LoadedDelegate loadedDelegate)
    {
        // After a load the callback runs at once instead of being queued.
        if (mIsLoaded == true)
        {
            loadedDelegate.Invoke();
            return;
        }

        mLoadedEvents += loadedDelegate;
    }

    public string Localize(string key)
    {
        string result;
        if (!TryToLocalize(key, out result))
        {
            // A missing key yields visible marker text that keeps the caller's casing, e.g.
            // "Title" gives "KEY 'Title' NOT FOUND".
            result = GetKeyNotFoundText(key);
        }
        return result;
    }

    public string GetLanguage()
    {
        return mLanguage;
    }

    private bool TryToLocalize(string key, out string localizedText)
    {
        string lowerCaseKey = key.ToLower();
        if (!mData.TryGetValue(lowerCaseKey, out localizedText))
        {
            return false;
        }
        return true;
    }
    
    private string LocalizeOrPassThrough(string key)
    {
        string localizedText;
        if (!TryToLocalize(key, out localizedText))
        {
            return key;
        }
        return localizedText;
    }

    private bool IsLanguageSupported(string languageId)
    {
        string lowerCaseLanguageId = languageId.ToLower();
        foreach (string l in mSupportedLanguages)
        {
            if (l == lowerCaseLanguageId)
            {
                return true;
            }
        }
        return false;
    }

    private void AddMessage(string text)
    {
    }

    private string GetKeyNotFoundText(string key)
    {
        return string.Format("KEY '{0}' NOT FOUND", key);
    }
}
