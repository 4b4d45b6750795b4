// Stand-in for the Android device-quality detector: there is no GPU to probe here, so the quality class is
// a setting of the stand-in (default High) that a start or test may change.
public enum AndroidQuality
{
	VeryLow,
	Low,
	Medium,
	High,
	VeryHigh,
	Ultra,
}

public static class AndroidQualitySettings
{
	private static AndroidQuality sQuality = AndroidQuality.High;

	public static AndroidQuality Quality
	{
		get { return sQuality; }
		set { sQuality = value; }
	}
}
