/*
 * Small maths helpers.
 */
public static class Maths
{
	/// <summary>
	/// Checks min before max; NaN fails both tests and is returned unchanged.
	/// </summary>
	public static float Clamp(float value, float min, float max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}
}
