using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Holds the player combos of ComboData.xml (<combos><combo id=.../>...</combos>) by id.
public class ComboDataManager
{
	private Dictionary<string, ComboData> mCombos;
	private ComboData mFirstCombo;

	public ComboDataManager()
	{
		mCombos = new Dictionary<string, ComboData>();
	}

	public void OnDataLoaded(object data, string assetPath, string assetID)
	{
		TextAsset textAsset = data as TextAsset;
		if (textAsset == null)
		{
			HdDebug.Log("ComboDataManager: no combo data at " + assetPath);
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(textAsset.text);
		foreach (XmlNode child in doc.DocumentElement.ChildNodes)
		{
			if (child.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			ComboData combo = new ComboData(child);
			mCombos[combo.Id] = combo;
			if (mFirstCombo == null)
			{
				mFirstCombo = combo;
			}
		}
	}

	// The combo of that id; the first combo of the file when the battle names none or an unknown one.
	public ComboData GetDataById(string id)
	{
		ComboData combo;
		if (!string.IsNullOrEmpty(id) && mCombos.TryGetValue(id.Trim(), out combo))
		{
			return combo;
		}
		return mFirstCombo;
	}
}
