/*
 * The game's text lookup. HdLocalizationManager installs its lookup and language callbacks and
 * then loads the database; until then, and for a key the database lacks, GetString gives the key
 * itself back.
 */
using System;

public static class LocaleManager
{
	private static Func<string, string> sLocalize;
	private static Func<string> sLanguage;
	private static bool sLoaded = false;

	public static void SetLocalizationCallbacks(Func<string, string> localize, Func<string> language)
	{
		sLocalize = localize;
		sLanguage = language;
		sLoaded = false;
	}

	// An empty name stands for the database that the installed callbacks serve.
	public static void LoadDatabase(string name)
	{
		sLoaded = sLocalize != null;
		string language = sLanguage != null ? sLanguage() : null;
		HdDebug.Log(string.Format("LocaleManager: database '{0}' loaded for language '{1}'.", name, language));
	}

	public static string GetString(string key)
	{
		if (!sLoaded || string.IsNullOrEmpty(key))
		{
			return key;
		}
		return sLocalize(key);
	}
}
