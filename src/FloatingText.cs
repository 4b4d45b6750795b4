/*
 * Pairs a floating text label with the time it has been shown.
 */
using UnityEngine;
using static CombatEnums;

public class FloatingText
{
	public UISysFontLabel Label;
	public float ElapsedTime;
}
