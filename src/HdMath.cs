/*
 * Small numeric helpers: a generic clamp, an S-shaped easing over [0,1], and a power-of-two test
 * by counting set bits.
 */
using System;
using UnityEngine;

public static class HdMath 
{
	public static T Clamp<T> (T value, T min, T max) where T : IComparable<T>
	{
		T newValue = value;
		
		if (value.CompareTo(max) > 0) 
		{
			newValue = max;
		}
		
		// The min test runs last, so if min exceeds max the result is min.
		if (value.CompareTo(min) < 0) 
		{
			newValue = min;
		}
		
		return newValue;
	}

	/// <summary>
	/// Applies a sinewave to given value.
	/// </summary>
	/// 
	/// <param name="value">The value to be modified [0,1]. 0.5 becomes middle of sinewave.</param>
	/// 
	/// <returns>The modified value.</returns>
	public static float sineSmooth(float value)
	{
		// Maps [0,1] to [-pi/2, pi/2] so the sine rises from -1 to 1. An input of 0.25 gives
		// -pi/4, a sine of about -0.707, and about 0.146 after rescaling.
		float valueAsRads = (value * 2.0f - 1.0f) * Mathf.PI / 2.0f;
		float valueAsSin = Mathf.Sin(valueAsRads);
		float valueAs01  = (valueAsSin + 1.0f) / 2.0f;

		return valueAs01;
	}

	/// <summary>
	/// Determines whether the specified value is power of 2
	/// </summary>
	/// <returns><c>true</c> if the specified value is power of 2; otherwise, <c>false</c>.</returns>
	/// <param name="val">Value.</param>
	public static bool isPowerOf2(int val)
	{
		int bitCount = 0;

		int numBits = 32; // int is 32 bits on all platforms.

		for (int i = 0; i < numBits; i ++)
		{
			// Shift binds tighter than &, so this tests bit i. 8 has one set bit and returns true;
			// 6 has two and returns false.
			if ((val & 1 << i) != 0)
			{
				bitCount ++;
			}
		}

		return (bitCount == 1);
	}
}
