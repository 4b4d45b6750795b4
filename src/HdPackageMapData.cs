/*
 * Holds which bundle files make up each package. OnDataLoaded rebuilds the whole map from the JSON
 * text, GetPackageFileList looks up a package's files, and GetPackageOfFile searches the lists for
 * the package holding a file.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

// The package map (BundleData/BundleMaps/PackageMap.json.txt): each downloadable package with the
// list of bundle files it is made of, as JSON {"package": ["bundle", ...], ...}.
public class HdPackageMapData
{
	private Dictionary<string, List<string>> mFilesByPackage = new Dictionary<string, List<string>>();

	public void OnDataLoaded(object assetData, string assetPath, string assetID)
	{
		// Cleared first, so an asset that isn't text, or JSON that isn't an object, leaves the map
		// empty rather than stale.
		mFilesByPackage.Clear();
		TextAsset asset = assetData as TextAsset;
		if (asset == null)
		{
			return;
		}
		JsonReaderSettings settings = new JsonReaderSettings();
		settings.AllowNullValueTypes = true;
		Dictionary<string, object> map = new JsonReader(asset.text, settings).Deserialize() as Dictionary<string, object>;
		if (map == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> pair in map)
		{
			List<string> files = new List<string>();
			IEnumerable list = pair.Value as IEnumerable;
			// A string is itself IEnumerable of chars, so it is excluded; a string or scalar value
			// gives that package an empty list.
			if (list != null && !(pair.Value is string))
			{
				foreach (object file in list)
				{
					files.Add(file.ToString());
				}
			}
			mFilesByPackage[pair.Key] = files;
		}
	}

	public List<string> GetPackageFileList(string packageName)
	{
		List<string> files;
		// A found package returns the stored list itself, so a caller that edits it changes the
		// map; an unknown or null name gets a fresh empty list.
		if (packageName == null || !mFilesByPackage.TryGetValue(packageName, out files))
		{
			return new List<string>();
		}
		return files;
	}

	public string GetPackageOfFile(string fileName)
	{
		// A linear scan; when a file is listed under several packages, whichever the dictionary
		// enumerates first is returned.
		foreach (KeyValuePair<string, List<string>> pair in mFilesByPackage)
		{
			if (pair.Value.Contains(fileName))
			{
				return pair.Key;
			}
		}
		return null;
	}
}
