/*
 * Pairs a component state with the name of a GUI animation. A new wrapper's State is Active, the
 * enum's zero value.
 */
using UnityEngine;

public class GUISubComponentWrapper
{
	public enum ComponentState
	{
		Active,
		Inactive,
		Pressed,
		ActionInProgress,
		Buffed,
		Unbuffed,
		TemporarelyBlocked,
	}

	private ComponentState _state;
	private string _guiAnimationName;

	public GUISubComponentWrapper()
	{
	}

	public ComponentState State
	{
		get {return _state;}
		set {_state = value;}
	}

	public string GUIAnimationName
	{
		get {return _guiAnimationName;}
		set {_guiAnimationName = value;}
	}
	
}
