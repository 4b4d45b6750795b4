using System.Collections.Generic;

// A reference-counted claim on loaded bundles: every bundle added through AddRef stays loaded
// until the handle is released.
public class BundleHandle
{
	private string mDebugName;
	private List<BundleData> mBundles;

	public BundleHandle(string name)
	{
		mDebugName = name;
		mBundles = new List<BundleData>();
	}

	public string DebugName
	{
		get { return mDebugName; }
	}

	public void AddRef(BundleData data)
	{
		if (data == null || mBundles.Contains(data))
		{
			return;
		}
		data.AddRef();
		mBundles.Add(data);
	}

	public void Release()
	{
		foreach (BundleData data in mBundles)
		{
			data.RemoveRef();
		}
		mBundles.Clear();
	}
}
