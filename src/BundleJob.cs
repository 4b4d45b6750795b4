using UnityEngine;

// One queued load of BundleManager: a text or asset from its path, or a whole bundle. Jobs are
// completed over frames by BundleManager.Update, in the order they were queued.
public class BundleJob
{
	public enum AssetType
	{
		Config,
		Image,
		Anim,
		Audio,
		Character,
		Item,
		Scene,
	}

	public enum eKind
	{
		Asset,
		Bundle,
		SceneBundle,
	}

	public eKind Kind;
	public AssetType Type;
	public string Path;
	public string AssetId;
	public BundleHandle Handle;
	public BundleManager.LoadAssetCallback AssetCallback;
	public BundleManager.LoadBundleCallback BundleCallback;

	public BundleJob(eKind kind, string path, AssetType type, BundleHandle handle)
	{
		Kind = kind;
		Path = path;
		Type = type;
		Handle = handle;
	}
}
