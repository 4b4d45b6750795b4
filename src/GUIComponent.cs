/*
 * A plain class whose only member is an empty parameterless constructor.
 */
using UnityEngine;

public class GUIComponent
{
	public GUIComponent()
	{
	}
}
