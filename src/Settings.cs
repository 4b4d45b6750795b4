/*
 * Holds typed settings read from an XML file and overlays per-user values saved in persistent data
 * under the same name with the user_ prefix. LoadXml builds the items from the shipped file, then
 * applies the user file's values by id. Save writes back only values that differ from their
 * defaults. OnDataLoaded clears and reloads everything; for the main settings file it also queues
 * the config for caching and checks the game version.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class Settings 
{
	// constructors
	public Settings()
	{
		mDict = new Dictionary<string, SettingsItem>();
		mList = new List<SettingsItem>();
	}

	~Settings()
	{
	}

	public void OnDataLoaded(object data, string filePath, string assetID)
	{
		// Both collections are cleared first because ParseNode uses Dictionary.Add, which throws
		// on an id already present.
		mDict.Clear();
		mList.Clear();
		
		TextAsset textAsset = data as TextAsset;
		HdXmlReader xml = new HdXmlReader(textAsset, filePath);		
		
		LoadXml(xml, filePath);
		
		// LoadXml sets mFileName to the lowercased file name, so any letter case matches. It keeps
		// its previous value if the settings tag was missing.
		if (mFileName == "settings.xml")
		{
			Singleton<AssetValidator>.Instance.AddForCaching(GameUtils.getConfigPath("ConfigCore/Settings.xml"), 
				new BundleManager.LoadAssetCallback(Main.Instance.OnSettingsLoaded), BundleJob.AssetType.Config);
			CheckForVersion();
		}
	}
	
	public void Load(string filePath)
	{
		HdXmlReader xml = new HdXmlReader(filePath);
		LoadXml(xml, filePath);
	}

	/// <summary>
	/// This function will save any values that differ from their default.
	/// </summary>
	public void Save()
	{
		// The path is relative to OutputFile's persistent data root, where LoadXml reads the user
		// file, so a value saved here overrides the default on the next load.
		OutputFile file = new OutputFile(kFileNamePrefix + mFileName);

		string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<settings>\n";
		
		foreach (SettingsItem item in mList)
		{
			// Defaults are left out, so the user file holds only overrides, and later default
			// changes in the shipped file still reach untouched settings.
			if (item.value.isDefault())
			{
				// skip.
				continue;
			}

			xml += "  <item>\n";
			xml += string.Format("    <id>{0}</id>\n", item.id);

			switch (item.type)
			{
				case SettingsItem.Type.Float:
				{
					float value = item.asFloat().Value;
					xml += string.Format("    <value>{0}</value>\n", value);
					break;
				}
				case SettingsItem.Type.Int:
				{
					int value = item.asInt().Value;
					xml += string.Format("    <value>{0}</value>\n", value);
					break;
				}
				case SettingsItem.Type.Bool:
				{
					bool value = item.asBool().Value;
					// Writes "True" or "False", which bool.TryParse reads back.
					xml += string.Format("    <value>{0}</value>\n", value);
					break;
				}
				case SettingsItem.Type.String:
				{
					string value = item.asString().Value;
					xml += string.Format("    <value>{0}</value>\n", value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
					break;
				}
			}

			xml += "  </item>\n";
		}
		
		xml += "</settings>\n";

		file.write(xml);
		file.close();
	}


	public List<SettingsItem> GetList()
	{
		return mList;
	}

	public SettingsItem Get(string id)
	{
		SettingsItem item;

		// Lookup is by exact id with no case folding. An unknown id returns null, and so do the
		// typed getters built on it.
		if (!mDict.TryGetValue(id, out item))
		{
			return null;
		}

		return item;
	}

	public SettingsFloat GetFloat(string id)
	{
		SettingsItem item = Get(id);
		if (item == null)
		{
			return null;
		}

		return item.asFloat();
	}

	public SettingsBool GetBool(string id)
	{
		SettingsItem item = Get(id);
		if (item == null)
		{
			return null;
		}

		return item.asBool();
	}

	public SettingsInt GetInt(string id)
	{
		SettingsItem item = Get(id);
		if (item == null)
		{
			return null;
		}

		return item.asInt();
	}

	public SettingsString GetString(string id)
	{
		SettingsItem item = Get(id);
		if (item == null)
		{
			return null;
		}

		return item.asString();
	}

	//////////////////////////////////////////

	private void CheckForVersion()
	{
		string strRequiredValue = Main.Instance.Settings.GetString("required_game_version").Value;
		// Dots are stripped before parsing, so "1.2.3" becomes 123; any other non-digit character
		// makes int.Parse throw.
		strRequiredValue = strRequiredValue.Replace(".", string.Empty);
		int requiredGameVersion = int.Parse(strRequiredValue);
		
		string strBuildValue = HdBuildInfo.kVersion;
		strBuildValue = strBuildValue.Replace(".", string.Empty);
		int buildVersion = int.Parse(strBuildValue);
		
		// Any mismatch, older or newer, marks the build out of date.
		Main.Instance.IsVersionUptoDate = (requiredGameVersion == buildVersion);
		
		if (!Main.Instance.IsVersionUptoDate && Main.Instance != null && Main.Instance.CurrentGameMode != null
			&& Main.Instance.PopUpUIManager != null)
		{
			// The popup is set up only when a game mode and a popup manager exist; its OK button
			// opens the store.
			mUpdatePopup = Main.Instance.PopUpUIManager.InitializePopUpOkButton();

			mUpdatePopup.SetTitle(LocaleManager.GetString("update_version_title"));
			mUpdatePopup.SetUserText(LocaleManager.GetString("update_version_body"));
			mUpdatePopup.SetDelegates(OnVersionUpdateOkPressed, null, null, null);
		}
	}

	//////////////////////////////////////////

	private void LoadXml(HdXmlReader xml, string filePath)
	{
		XmlDocument doc = xml.GetDoc();
		// Without a settings root, no items are added, mFileName is unchanged and the user overlay
		// is skipped.
		XmlNode root = HdXmlUtils.GetChild(doc, "settings");
		if (root == null)
		{
			HdDebug.Error(string.Format("settings tag in {0} not found.", filePath));
			return;
		}

		ParseNode(root);

		// The user name comes from the lowercased shipped name: Config/Settings.xml gives
		// user_settings.xml.
		mFileName = Path.GetFileName(filePath).ToLower();
		string userPath = kFileNamePrefix + mFileName;
		InputFile userFile = new InputFile(Path.Combine(PlatformUtils.GetPersistentDataPath(), userPath));

		string userFileAsText = userFile.GetAsText();
		if (userFileAsText != null)
		{
			XmlTextReader reader = new XmlTextReader(new StringReader(userFileAsText));
			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.XmlResolver = null;
			XmlDocument userDoc = new XmlDocument();
			
			bool ok = true;
			try
			{
				userDoc.Load(reader);
			}
			catch (FileNotFoundException)
			{
				ok = false;
			}
			catch (System.IO.IsolatedStorage.IsolatedStorageException)
			{
				ok = false;
			}
			catch (XmlException)
			{
				ok = false;
			}
			
			// A user file that fails to parse is ignored and the shipped values stay in force.
			if (ok)
			{
				XmlNode userRoot = HdXmlUtils.GetChild(userDoc, "settings");
				if (userRoot == null)
				{
					HdDebug.Error(string.Format("settings tag in {0} not found.", userPath));
					return;
				}
				
				ParseUserNodes(userRoot);
			}
			
			reader.Close();
		}
	}

	private void ParseNode(XmlNode parentNode)
	{
		// parse children

		XmlNode itemNode = parentNode.FirstChild;
		while (itemNode != null)
		{
			// Every child of the root becomes an item, so the root must hold only item elements
			// with unique ids.
			SettingsItem newItem = new SettingsItem(itemNode);

			mDict.Add(newItem.id, newItem);
			mList.Add(newItem);

			itemNode = itemNode.NextSibling;
		}
	}

	private void ParseUserNodes(XmlNode parentNode)
	{
		// parse children
		
		XmlNode itemNode = parentNode.FirstChild;
		while (itemNode != null)
		{
			// Entries without an id, or with an id the shipped file does not define, are skipped.
			string id = HdXmlUtils.GetString(itemNode, "id");
			if (id == null)
			{
				itemNode = itemNode.NextSibling;
				continue;
			}

			SettingsItem item = Get(id);
			if (item == null)
			{
				itemNode = itemNode.NextSibling;
				continue;
			}

			item.setFromUserData(itemNode);
			
			itemNode = itemNode.NextSibling;
		}
	}

	private void OnVersionUpdateOkPressed(object userData)
	{
		string store_game_url = Main.Instance.Settings.GetString("store_game_url").Value;
		Debug.Log(" Go to store " + store_game_url);
		HdNativeUtils.LaunchStoreForUpdate(store_game_url);
	}

	////////////////////////////////////////////
	
	private Dictionary<string, SettingsItem> mDict;
	private List<SettingsItem> mList;
	
	private string mFileName;

	private const string kFileNamePrefix = "user_";

	private PopUpTwoButton mUpdatePopup;
}
