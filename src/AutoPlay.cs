/*
 * On Awake, sets the attached Animation's wrap mode to Loop, so clips it plays repeat.
 */
using UnityEngine;

/// <summary>
/// Attach the animation to the gameobject, call AutoPlay.cs on the gameobject and the animation will be played automatically
/// </summary>
public class AutoPlay : MonoBehaviour {


	// Use this for initialization
	void Awake () {

		animation.wrapMode = WrapMode.Loop;
	}
}
