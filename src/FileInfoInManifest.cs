// One file of a content cache manifest: its key (path under the content folder), SHA1 digest,
// version, download priority and size in bytes.
public class FileInfoInManifest
{
	private string mFileKey;
	private string mSha1HashDigest;
	private int mVersion;
	private int mPriority;
	private int mSize;

	public FileInfoInManifest(string fileKey, string sha1HashDigest, int version, int priority, int size)
	{
		mFileKey = fileKey;
		mSha1HashDigest = sha1HashDigest;
		mVersion = version;
		mPriority = priority;
		mSize = size;
	}

	public FileInfoInManifest(FileInfoInManifest other)
		: this(other.mFileKey, other.mSha1HashDigest, other.mVersion, other.mPriority, other.mSize)
	{
	}

	public string GetFileKey()
	{
		return mFileKey;
	}

	public string GetSha1HashDigest()
	{
		return mSha1HashDigest;
	}

	public int GetVersion()
	{
		return mVersion;
	}

	public int GetPriority()
	{
		return mPriority;
	}

	public int GetSize()
	{
		return mSize;
	}
}
