/*
 * Enum parsing by name, as HdUtils.stringToEnum does: a bad value leaves the enum's default and
 * gives false.
 */
public static class EnumUtils
{
	public static bool stringToEnum<T>(string text, out T value) where T : struct
	{
		return HdUtils.stringToEnum<T>(text, out value);
	}
}
