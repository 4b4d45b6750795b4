/*
 * Tracks one touch swipe and reports it to an input interface, in one of two ways: as a single
 * direction once the finger has moved far enough, or as a sequence of directions with matching
 * quadrants. Start records the first position, Process handles each later position, and Finish
 * ends the swipe, so Process ignores input until the next Start. Angles are in degrees, measured
 * clockwise from straight up, and run from -180 to 180. They are mapped to eight directions
 * through the controller's DirectionRange table and MinimumAmplitude.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
	/// <summary>
	/// The result of a single-direction swipe. GetGestureData leaves gestureId empty.
	/// </summary>
	public struct GestureData
	{
		public string gestureId;
		public float angle;
		public CombatEnums.Direction direction;
		
		public GestureData(string id, CombatEnums.Direction direction, float angle)
		{
			this.gestureId = id;
			this.direction = direction;
			this.angle = angle;
		}
	};
	
	private GestureController 				mController;
	private CombatEnums.Direction 			mCurrentDirection;
	private Vector2 						mInitialPosition;
	private IInputInterface					mInputInterface;
	/// <summary>
	/// Positions are added only in pattern mode, and the first entry is always the Start position.
	/// </summary>
	private List<Vector2> 					mPositions;
	private bool 							mIsFinished;
	
	
	public Gesture(GestureController controller)
	{
		mInputInterface = null;
		mCurrentDirection = CombatEnums.Direction.None;
		mController = controller;
		mIsFinished = false;
		mPositions = new List<Vector2>();
	}
	
	public void SetInputInterface(IInputInterface inputInterface)
	{
		mInputInterface = inputInterface;
	}
	
	public void Start(Vector2 position)
	{
		mInitialPosition = position;
		mIsFinished = false;
		mPositions.Clear();
		mPositions.Add(mInitialPosition);
	}
	
	/// <summary>
	/// In pattern mode, every call re-analyses the whole path and hands the interface a new pattern
	/// whenever at least one direction is found. In single mode, the direction is fixed once: after
	/// the first report mCurrentDirection is no longer None, so later positions are ignored until
	/// Finish.
	/// </summary>
	public void Process(Vector2 position, bool checkPatterns)
	{
		if (mIsFinished)
			return;

		if (checkPatterns == true)
		{
			mPositions.Add(position);
			
			int[] quadrants;
			CombatEnums.Direction[] directions = GetGestureDirections(out quadrants);

			if (directions.Length > 0)
			{
				GesturePattern pattern = new GesturePattern(directions, quadrants, this);
				mCurrentDirection = directions[0];
				
				if (mInputInterface != null)
					mInputInterface.SetGesturePattern(pattern);				
			}
		}
		else
		{
			if (mCurrentDirection == CombatEnums.Direction.None)
			{			
				// Amplitude is the straight-line distance from the start point, so a swipe that
				// curls back near its origin never reports.
				float amplitude = Vector2.Distance(mInitialPosition, position);
				if (amplitude > mController.MinimumAmplitude)
				{
					GestureData data = GetGestureData(mInitialPosition, position);
	
					mCurrentDirection = data.direction;
						
					if (mInputInterface != null)
						mInputInterface.setGestureData(data);
				}
			}
		}
	}
	
	public void Finish()
	{
		mCurrentDirection = CombatEnums.Direction.None;
		mIsFinished = true;
		mPositions.Clear();
	}
	
	
	// PRIVATE METHODS ===
	
	private CombatEnums.Direction[] GetGestureDirections(out int[] quadrants)
	{
		// An anchor P0 walks along the path. When the direction from the anchor changes, the
		// anchor jumps to that point, so the new direction is recorded only on a later point that
		// keeps it past MinimumAmplitude. Each recorded direction also adds its quadrant, so both
		// arrays have the same length.
		List<CombatEnums.Direction> directions = new List<CombatEnums.Direction>();
		List<int> quadrantOut = new List<int>();
		Vector2 P0 = mPositions[0];
		CombatEnums.Direction prevDirection = CombatEnums.Direction.None;
		CombatEnums.Direction lastDirection = CombatEnums.Direction.None;
		
		for (int i = 1; i < mPositions.Count;	i++)
		{
			Vector2 P1 = mPositions[i];

			float angle = Mathf.Atan2(P1.x - P0.x, P1.y - P0.y) * Mathf.Rad2Deg;
			
			CombatEnums.Direction currentDirection =  GetGestureDirection(angle);
			if (currentDirection != lastDirection)
			{
				P0      = mPositions[i];
				lastDirection = currentDirection;
			}

			float distance = Vector2.Distance(P0, P1);

			if ( (distance > mController.MinimumAmplitude) && (currentDirection != prevDirection)) 
			{
				prevDirection = currentDirection;
				directions.Add(currentDirection);
				P0 = mPositions[i];
				quadrantOut.Add(GetGestureQuadrant(angle));
			}
		}
		
		quadrants = quadrantOut.ToArray();
		
		return directions.ToArray();
	}
	
	private GestureData GetGestureData(Vector2 p0, Vector2 p1)
	{
		float angle = Mathf.Atan2(p1.x - p0.x, p1.y - p0.y) * Mathf.Rad2Deg;
		GestureData gd;
		gd.gestureId = string.Empty;
		gd.direction = GetGestureDirection(angle);
		gd.angle = angle;
		
		return gd;
	}
	
	
	/// <summary>
	/// Equipped accuracy sets a dead zone of arc = Lerp(0, 22.5, 1 - accuracy) degrees around 0,
	/// 90, -90 and ±180, and angles inside it return 0. With accuracy 0.5 the arc is 11.25: an
	/// angle of 45 gives 1, 100 gives 0, and -135 gives 3.
	/// </summary>
	private int GetGestureQuadrant(float angle)
	{
		float accuracy = Main.Instance.playerProfile.CurrentPlayerEquipment.Accuracy;
		float arc      = Mathf.Lerp(0f, 22.5f, 1f - accuracy);
			
		
		if ((angle > (0f + arc)) && (angle < (90f - arc)))
		{
			return 1;
		}
		else if ((angle > (90f + arc)) && (angle < (180f - arc)))
		{
			return 2;
		}
		else if ((angle > (-180 + arc)) && (angle < (-90f - arc)))
		{
			return 3;
		}
		else if ((angle > (-90 + arc)) && (angle < (0f - arc)))
		{
			return 4;
		}
		
		return 0;
	}

	/// <summary>
	/// DirectionRange is read as nine bounds. Each direction covers angles above one bound up to
	/// and including the next. Down instead wraps across ±180, from above DirectionRange[4] up to
	/// 180 and from above -180 up to DirectionRange[5]. An angle matching no range returns None.
	/// </summary>
	private CombatEnums.Direction GetGestureDirection(float angle)
	{
		CombatEnums.Direction dir = CombatEnums.Direction.None;
		if ((angle > mController.DirectionRange[0]) && (angle <= mController.DirectionRange[1]))
		{
			dir = CombatEnums.Direction.Up;
		}
		else if ((angle > mController.DirectionRange[1]) && (angle <= mController.DirectionRange[2]))
		{
			dir = CombatEnums.Direction.UpRight;
		}
		else if ((angle > mController.DirectionRange[2]) && (angle <= mController.DirectionRange[3]))
		{
			dir = CombatEnums.Direction.Right;
		}
		else if ((angle > mController.DirectionRange[3]) && (angle <= mController.DirectionRange[4]))
		{
			dir = CombatEnums.Direction.DownRight;
		}
		else if ((angle > mController.DirectionRange[4] && angle <= 180f) || 
				 (angle > -180f && angle <= mController.DirectionRange[5]))
		{
			dir = CombatEnums.Direction.Down;
		}
		else if ((angle > mController.DirectionRange[5]) && (angle <= mController.DirectionRange[6]))
		{
			dir = CombatEnums.Direction.DownLeft;
		}
		else if ((angle > mController.DirectionRange[6]) && (angle <= mController.DirectionRange[7]))
		{
			dir = CombatEnums.Direction.Left;
		}
		else if ((angle > mController.DirectionRange[7]) && (angle <= mController.DirectionRange[8]))
		{
			dir = CombatEnums.Direction.UpLeft;
		}
		
		return dir;
	}
}
