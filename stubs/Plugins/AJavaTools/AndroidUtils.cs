// Stand-in for the Android bridge's AndroidUtils: the dialog button codes that native alerts send back
// (the values of Android's DialogInterface buttons).
public static class AndroidUtils
{
	public enum ButtonCodes
	{
		BUTTON_POSITIVE = -1,
		BUTTON_NEGATIVE = -2,
		BUTTON_NEUTRAL = -3,
	}
}
