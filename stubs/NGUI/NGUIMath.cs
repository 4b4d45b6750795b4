// Stand-in for NGUI: the small math helpers the other NGUI stand-ins use.
using UnityEngine;

public static class NGUIMath
{
	// The share of the remaining distance that a spring of this strength covers in deltaTime.
	public static float SpringLerp(float strength, float deltaTime)
	{
		return 1f - Mathf.Exp(-strength * deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}
}
