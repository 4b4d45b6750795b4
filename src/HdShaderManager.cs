/*
 * Swaps the shaders of loaded models and scenes for the ones the game ships, as listed in
 * ConfigCore/shaders.xml:
 *   <shaders><shader name="Mobile/Diffuse" replacement="Hd/Diffuse"/>...</shaders>
 * (name and replacement may also be child elements). ApplyShaders_r goes through the object and
 * all its descendants: a material whose shader is listed gets Shader.Find(replacement); with no
 * replacement given, the shader of that name is found again (a shader that came in an asset bundle
 * is swapped for the game's own copy). Unlisted shaders, and replacements that are not found, are
 * left as they are.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HdShaderManager
{
	private Dictionary<string, string> mReplacements = new Dictionary<string, string>();

	public void OnDataLoaded(object data, string assetPath, string assetID)
	{
		TextAsset textAsset = data as TextAsset;
		if (textAsset == null)
		{
			HdDebug.Error(string.Format("HdShaderManager: {0} not loaded.", assetPath));
			return;
		}
		HdXmlReader reader = new HdXmlReader(textAsset, assetPath);
		if (!reader.IsOkay)
		{
			return;
		}
		XmlNode root = HdXmlUtils.GetChild(reader.GetDoc(), "shaders");
		if (root == null)
		{
			HdDebug.Error(string.Format("shaders tag in {0} not found.", assetPath));
			return;
		}
		mReplacements.Clear();
		for (XmlNode node = root.FirstChild; node != null; node = node.NextSibling)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			string name = HdXmlUtils.GetString(node, "name", null);
			if (string.IsNullOrEmpty(name))
			{
				continue;
			}
			mReplacements[name] = HdXmlUtils.GetString(node, "replacement", name);
		}
	}

	public void ApplyShaders_r(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		Renderer renderer = obj.renderer;
		if (renderer != null)
		{
			foreach (Material material in renderer.materials)
			{
				if (material == null || material.shader == null)
				{
					continue;
				}
				string replacementName;
				if (mReplacements.TryGetValue(material.shader.name, out replacementName))
				{
					Shader replacement = Shader.Find(replacementName);
					if (replacement != null)
					{
						material.shader = replacement;
					}
				}
			}
		}
		foreach (Transform child in obj.transform)
		{
			ApplyShaders_r(child.gameObject);
		}
	}
}
