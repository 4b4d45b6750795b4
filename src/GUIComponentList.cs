/*
 * Pairs a ComponentType tag with an untyped ArrayList of components, and both can be read and
 * replaced through properties.
 */
using UnityEngine;
using System.Collections;

public class GUIComponentList
{
	public enum ComponentType
	{
		SimpleSprite,
		Sprite,
		Text,
		ProgressBar,
		LifeBar,
		Panel
	}
	
	private ComponentType _type;
	private ArrayList _componentList;

	/// <summary>
	/// Starts with an empty list, so ComponentList is non-null until a caller assigns null.
	/// </summary>
	public GUIComponentList(ComponentType type)
	{
		_componentList = new ArrayList();

		_type = type;
	}
	
	public ComponentType Type
	{
		get {return _type;}
		set {_type = value;} 
	}
	
	public ArrayList ComponentList
	{
		get {return _componentList;}
		set{_componentList = value;}
	}

	public void AddSubComponent(GUISubComponent component)
	{
	}

}
