/*
 * Manifests are read from JSON bytes or a file, kept as file entries keyed by file key, and
 * written back by GetManifestAsJSONString. ParseJson replaces the file entries but keeps
 * HeaderInfo and ClientVersion from an earlier parse when the new JSON lacks them.
 * GetFileInfosByFileKey hands out the live dictionary, so changes made through it change the
 * manifest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;

// A content cache manifest, the server's (manifest_vN.json) or the local one (manifest_local.json):
// {"header": {"version": N}, "client_version": "x.y.z",
//  "files": [{"key": "...", "sha1": "...", "version": N, "priority": N, "size": N}, ...]}
public class CacheManifest
{
	public class ManifestHeader
	{
		public int Version;
	}

	/// <summary>
	/// Keys ignore case, so "A.bundle" and "a.bundle" are the same entry; the one added later wins.
	/// </summary>
	private Dictionary<string, FileInfoInManifest> mFileInfosByFileKey = new Dictionary<string, FileInfoInManifest>(StringComparer.OrdinalIgnoreCase);

	public ManifestHeader HeaderInfo { get; set; }

	public string ClientVersion { get; set; }

	public static CacheManifest LoadManifestFromFile(string path)
	{
		CacheManifest manifest = new CacheManifest();
		// A missing file gives an empty manifest with no header and no client version.
		if (File.Exists(path))
		{
			byte[] data = File.ReadAllBytes(path);
			manifest.ParseJson(data, data.Length);
		}
		return manifest;
	}

	public void ParseJson(byte[] data, int dataSize)
	{
		mFileInfosByFileKey.Clear();
		JsonReaderSettings settings = new JsonReaderSettings();
		settings.AllowNullValueTypes = true;
		// The byte count limits decoding, so a buffer larger than its data can be passed. Anything
		// other than a JSON object leaves the manifest empty.
		Dictionary<string, object> json = new JsonReader(Encoding.UTF8.GetString(data, 0, dataSize), settings).Deserialize() as Dictionary<string, object>;
		if (json == null)
		{
			return;
		}
		object value;
		Dictionary<string, object> header = json.TryGetValue("header", out value) ? value as Dictionary<string, object> : null;
		if (header != null && header.TryGetValue("version", out value))
		{
			HeaderInfo = new ManifestHeader();
			HeaderInfo.Version = Convert.ToInt32(value);
		}
		if (json.TryGetValue("client_version", out value) && value != null)
		{
			ClientVersion = value.ToString();
		}
		IEnumerable files = json.TryGetValue("files", out value) ? value as IEnumerable : null;
		if (files == null)
		{
			return;
		}
		foreach (object entry in files)
		{
			Dictionary<string, object> file = entry as Dictionary<string, object>;
			if (file != null)
			{
				// An entry without one of these five fields throws, and the exception is not
				// caught here; entries that are not objects are skipped.
				AddFileInfo(new FileInfoInManifest(file["key"].ToString(), file["sha1"].ToString(), Convert.ToInt32(file["version"]),
					Convert.ToInt32(file["priority"]), Convert.ToInt32(file["size"])));
			}
		}
	}

	public FileInfoInManifest GetFileInfo(string fileKey)
	{
		FileInfoInManifest info;
		if (fileKey == null || !mFileInfosByFileKey.TryGetValue(fileKey, out info))
		{
			return null;
		}
		return info;
	}

	public void AddFileInfo(FileInfoInManifest info)
	{
		// A second entry with the same key replaces the first.
		mFileInfosByFileKey[info.GetFileKey()] = info;
	}

	public void RemoveFileInfoIfExists(string fileKey)
	{
		mFileInfosByFileKey.Remove(fileKey);
	}

	public Dictionary<string, FileInfoInManifest> GetFileInfosByFileKey()
	{
		return mFileInfosByFileKey;
	}

	public string GetManifestAsJSONString()
	{
		StringBuilder json = new StringBuilder("{");
		if (HeaderInfo != null)
		{
			// Header and client version are written only when set; the files array is always
			// written, in the dictionary's order.
			json.AppendFormat("\"header\":{{\"version\":{0}}},", HeaderInfo.Version);
		}
		if (ClientVersion != null)
		{
			json.AppendFormat("\"client_version\":{0},", Quote(ClientVersion));
		}
		json.Append("\"files\":[");
		bool first = true;
		foreach (FileInfoInManifest info in mFileInfosByFileKey.Values)
		{
			json.Append(first ? "" : ",");
			json.AppendFormat("{{\"key\":{0},\"sha1\":{1},\"version\":{2},\"priority\":{3},\"size\":{4}}}",
				Quote(info.GetFileKey()), Quote(info.GetSha1HashDigest()), info.GetVersion(), info.GetPriority(), info.GetSize());
			first = false;
		}
		json.Append("]}");
		return json.ToString();
	}

	private static string Quote(string text)
	{
		// Backslashes are escaped before quotes, so a"b becomes "a\"b" and a\b becomes "a\\b";
		// null is written as "".
		return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}
}
