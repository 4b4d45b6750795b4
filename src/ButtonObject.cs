/*
 * Plain holder pairing a scene object with a string identifier; it has no behavior.
 */
using UnityEngine;

public class ButtonObject
{
	public GameObject ParentGameObject;
	public string ID;
}
