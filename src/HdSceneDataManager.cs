/*
 * Keeps scene settings parsed from XML in a dictionary keyed by scene name. OnDataLoaded passes
 * the scenes node to ParseObjects, which builds a SceneData from each scene_data child. Callers
 * read the settings through GetDataById or DataList. SceneData holds the name, soundtrack,
 * level-select flag and game mode, and treats certain modes as debug scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HdSceneDataManager : Singleton<HdSceneDataManager> 
{
	Dictionary<string, SceneData> mDataDict;
	
	// Constructor
	public HdSceneDataManager() 
	{
		mDataDict = new Dictionary<string, SceneData>();
	}

	public void OnDataLoaded(object assetData, string assetPath, string assetID)
	{
		TextAsset asset = assetData as TextAsset;
		HdXmlReader xmlDoc = new HdXmlReader(asset, assetPath);
		var doc = xmlDoc.GetDoc();
		ParseObjects(doc["scenes"]);
	}

    public void Clear()
    {
        mDataDict.Clear();
    }

	public SceneData GetDataById(string id)
	{
		SceneData data = null;
		
		// Returns null for an unknown name; a null id makes TryGetValue throw.
		if (!mDataDict.TryGetValue(id, out data))
			return null;

        return data;
	}

    public List<SceneData> DataList
    {
        // Builds a new list on every call, so callers can change it without touching the
        // dictionary; the order follows the dictionary's enumeration.
        get { return new List<SceneData>(mDataDict.Values); }
    }

	void ParseObjects(System.Xml.XmlNode node)
	{
		for (System.Xml.XmlNode scenesNode = node.FirstChild; scenesNode != null; scenesNode = scenesNode.NextSibling)
		{
			if (scenesNode.Name == "scene_data")
			{
				string key = HdXmlUtils.GetString(scenesNode, "scene_name", string.Empty);
				SceneData data = new SceneData(scenesNode);

				// When two scene_data entries share a scene_name, the first is kept and later ones
				// are dropped.
				if (!mDataDict.ContainsKey(key))
				{
                    mDataDict.Add(key, data);
                }
				else
				{
				}
			}
		}
	}
}

public class SceneData
{
    #region private fields

    private string mScene;
    private string mSoundTrackId;
    private bool mShowInLevelSelect;
    private GameMode.eMode mMode;

    #endregion //private fields

    #region constructor
    
    public SceneData(XmlNode node)
    {
        mScene = HdXmlUtils.GetString(node, "scene_name", string.Empty);
        mShowInLevelSelect = HdXmlUtils.GetBool(node, "level_select", true);
        mSoundTrackId = HdXmlUtils.GetString(node, "sound_track", string.Empty);
        // When the mode fails to parse, Invalid is stored, and IsDebugScene counts Invalid as a
        // normal scene.
        if(!HdUtils.stringToEnum<GameMode.eMode>(HdXmlUtils.GetString(node, "mode", string.Empty), out mMode))
        {
            mMode = GameMode.eMode.Invalid;
        }
    }

    #endregion //constructor

    #region public properties

    public GameMode.eMode Mode
    {
        get { return mMode; }
    }

    public string Scene
    {
        get { return mScene; }
    }

    public string SoundTrackId
    {
        get { return mSoundTrackId; }
    }

    public bool ShowInLevelSelect
    {
        get { return mShowInLevelSelect; }
    }
    
    /// <summary>
    /// Whether or not this is a scene that is only used for debugging
    /// </summary>
    public bool IsDebugScene
    {
        get
        {
            // Five viewer and selector modes count as debug; every other mode, Invalid included,
            // returns false.
            if(Mode == GameMode.eMode.LevelSelect
                || Mode == GameMode.eMode.MaterialView
                || Mode == GameMode.eMode.ModelView
                || Mode == GameMode.eMode.ComboView
                || Mode == GameMode.eMode.BattleSelect
                )
            {
                return true;
            }

            return false;
        }
    }

    #endregion //public properties
}
