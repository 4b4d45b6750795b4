using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Turns the first touch into gestures: a touch begin starts a Gesture, each move feeds it (as a
// single swipe direction, or as a pattern of directions while CheckForPatterns is on) and the
// touch end finishes it. The gesture reports to the InputController. GestureData.xml gives the
// swipe threshold, the angle bounds of the eight directions and the gesture patterns that combos
// ask for.
public class GestureController
{
	// Up, UpRight, Right, DownRight, Down's lower bound, then DownLeft, Left, UpLeft and UpLeft's
	// upper bound, in degrees clockwise from straight up (see Gesture.GetGestureDirection).
	private static readonly float[] kDefaultDirectionRange = { -22.5f, 22.5f, 67.5f, 112.5f, 157.5f, -157.5f, -112.5f, -67.5f, -22.5f };
	private const float kDefaultMinimumAmplitude = 40f;

	private InputController mInputController;
	private Gesture mGesture;
	private bool mTouchDown;
	private bool mCheckForPatterns;
	private float mMinimumAmplitude;
	private float[] mDirectionRange;
	private List<GesturePattern> mPatterns;

	public GestureController(InputController inputController)
	{
		mInputController = inputController;
		mGesture = new Gesture(this);
		mGesture.SetInputInterface(mInputController);
		mMinimumAmplitude = kDefaultMinimumAmplitude;
		mDirectionRange = (float[])kDefaultDirectionRange.Clone();
		mPatterns = new List<GesturePattern>();
	}

	public bool CheckForPatterns
	{
		get { return mCheckForPatterns; }
		set { mCheckForPatterns = value; }
	}

	public float MinimumAmplitude
	{
		get { return mMinimumAmplitude; }
	}

	public float[] DirectionRange
	{
		get { return mDirectionRange; }
	}

	// <gesture_data minimum_amplitude="40" direction_range="b0,b1,...,b8">
	//     <pattern id="Up" difficulty="Simple" icon="arrow" icon_angle="0" directions="Up"/>
	// </gesture_data>
	public void OnDataLoaded(object data, string assetPath, string assetID)
	{
		TextAsset textAsset = data as TextAsset;
		if (textAsset == null)
		{
			HdDebug.Log("GestureController: no gesture data at " + assetPath);
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(textAsset.text);
		XmlNode root = doc.DocumentElement;

		mMinimumAmplitude = HdXmlUtils.GetFloat(root, "minimum_amplitude", kDefaultMinimumAmplitude);
		string ranges = HdXmlUtils.GetString(root, "direction_range", string.Empty);
		if (!string.IsNullOrEmpty(ranges))
		{
			string[] bounds = ranges.Split(',');
			for (int i = 0; i < bounds.Length && i < mDirectionRange.Length; i++)
			{
				mDirectionRange[i] = float.Parse(bounds[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		mPatterns.Clear();
		foreach (XmlNode child in root.ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element && child.Name == "pattern")
			{
				mPatterns.Add(new GesturePattern(child));
			}
		}
	}

	public void Update(float deltaTime)
	{
		if (Input.touchCount == 0)
		{
			return;
		}
		Touch touch = Input.GetTouch(0);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				mTouchDown = true;
				mGesture.Start(touch.position);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (mTouchDown)
				{
					mGesture.Process(touch.position, mCheckForPatterns);
				}
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (mTouchDown)
				{
					mGesture.Process(touch.position, mCheckForPatterns);
					mGesture.Finish();
					mTouchDown = false;
				}
				break;
		}
	}

	// The pattern of that id and difficulty; a pattern of that id at any difficulty when none matches.
	public GesturePattern GetGesturePatternById(string id, GesturePattern.eDifficulty difficulty)
	{
		GesturePattern anyDifficulty = null;
		foreach (GesturePattern pattern in mPatterns)
		{
			if (pattern.Id == id)
			{
				if (pattern.Difficulty == difficulty)
				{
					return pattern;
				}
				if (anyDifficulty == null)
				{
					anyDifficulty = pattern;
				}
			}
		}
		return anyDifficulty;
	}

	public GesturePattern GetRandomGesturePattern(GesturePattern.eDifficulty difficulty)
	{
		List<GesturePattern> candidates = mPatterns.FindAll(p => p.Difficulty == difficulty);
		if (candidates.Count == 0)
		{
			candidates = mPatterns;
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}
}
