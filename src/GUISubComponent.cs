/*
 * Abstract base that pairs a GUI GameObject with a string id. Each derived class must supply
 * ChangeComponentState to switch between the GUISubComponentWrapper states.
 */
using UnityEngine;
using System.Collections;

public abstract class GUISubComponent
{
	protected GameObject		_guiObject;
	protected string			_id;
	protected ArrayList 		_animationsWrappers;

	public GameObject GUIObject
	{
		get {return _guiObject;}
		set {_guiObject = value;}
	}

	public string ID
	{
		get {return _id;}
		set {_id = value;}
	}

	public void AddAnimation(GUISubComponentWrapper.ComponentState state, string animation)
	{
		
	}

	protected GUISubComponentWrapper GetImageWrapper(GUISubComponentWrapper.ComponentState state)
	{
		return null;
	}

	public abstract void ChangeComponentState(GUISubComponentWrapper.ComponentState state);
}
