/*
 * Global holder of one instance of a plain class. Instance creates it with new T() on first use and
 * hands back the same object afterwards; Exists tells whether it has been created, without creating
 * it. Subclasses reach it as X.Instance too.
 */
public class Singleton<T> where T : new()
{
	private static T sInstance;
	private static bool sExists = false;

	public static T Instance
	{
		get
		{
			if (!sExists)
			{
				sInstance = new T();
				sExists = true;
			}
			return sInstance;
		}
	}

	public static bool Exists
	{
		get { return sExists; }
	}
}
