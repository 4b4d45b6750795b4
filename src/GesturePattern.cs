/*
 * Holds a swipe pattern in one of two forms. One is read from XML with an id, difficulty, icon and
 * direction list; the other is built from a live Gesture with its directions and quadrants. Only
 * the gesture-built form keeps a Gesture, and Finish passes on to it.
 */
using UnityEngine;
using System.Xml;

public class GesturePattern
{
	public enum eDifficulty
	{
		Simple,
		Medium,
		Hard,
		Hardest,
		Count = Hardest,
	}
	
	private string 						mId;
	private string						mIcon;
	private float						mIconAngle;
	private eDifficulty 				mDifficulty;
	private Gesture						mCurrentGesture;
	private int[]						mQuadrants;
	private CombatEnums.Direction[]		mDirections;
	
	/// <summary>
	/// A missing or unknown difficulty becomes Simple, and each unreadable direction name becomes
	/// None, so the direction array keeps the XML length. Quadrants stay null in this form.
	/// </summary>
	public GesturePattern(System.Xml.XmlNode node)
	{		
		mId = HdXmlUtils.GetString(node, "id");
		
		if (!HdUtils.stringToEnum<eDifficulty>(HdXmlUtils.GetString(node, "difficulty", string.Empty), out mDifficulty))
			mDifficulty = eDifficulty.Simple;

		mIcon = HdXmlUtils.GetString(node, "icon");
		mIconAngle  = HdXmlUtils.GetFloat(node, "icon_angle");
		
		string[] directions = HdXmlUtils.GetStringArray(node, "directions");
		mDirections = new CombatEnums.Direction[directions.Length];
		
		for (int i=0; i < directions.Length; i++)
		{
			CombatEnums.Direction dir;
			
			if (!HdUtils.stringToEnum<CombatEnums.Direction>(directions[i], out dir))
				dir = CombatEnums.Direction.None;
				
			mDirections[i] = dir;
		}
	}
	
	/// <summary>
	/// The arrays are stored as given, so the caller and this pattern share them.
	/// </summary>
	public GesturePattern(CombatEnums.Direction[] directions, int[] quadrants, Gesture gesture)
	{
		mDirections = directions;
		mQuadrants = quadrants;
		mCurrentGesture = gesture;
	}
	
	/// <summary>
	/// This needs the gesture-built form, because XML patterns leave mCurrentGesture null.
	/// </summary>
	public void Finish()
	{
		mCurrentGesture.Finish();
	}
	
	#region PROPERTIES ============
	
	public string Id
	{
		get { return mId; }
	}
	
	public eDifficulty Difficulty
	{
		get { return mDifficulty; }
	}
	
	public CombatEnums.Direction[] Directions
	{
		get { return mDirections; }
	}
	
	public int[] Quadrants
	{
		get { return mQuadrants; }
	}
	
	public string Icon
	{
		get { return mIcon; }
	}
	
	public float IconAngle
	{
		get { return mIconAngle; }
	}
	#endregion
}
