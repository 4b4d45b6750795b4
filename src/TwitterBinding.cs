/*
 * Provides a binding whose static methods do nothing and report the service as unavailable. It
 * also provides a persistent MonoBehaviour that receives native string messages by method name and
 * forwards each one, after a debug log, to a matching static event.
 */
using UnityEngine;

public class TwitterBinding {
	#region public enums
	public enum IdCode {
		E_Started = -1, E_Cancelled = -2, E_Waiting = -3
	}
	#endregion

	#region public static methods
	public static void PostPhoto(string path, string statusText) { }
	public static void PostStatus(string statusText) { }
	/// <summary>
	/// Always reports the service as unavailable.
	/// </summary>
	public static bool IsAvailable() { return false; }
	public static void Init() { }
	public static void SetWebAddressForApp(string appWebAdd) { }
	#endregion
}

public class TwitterManager : MonoBehaviour {
	#region public events
	public static event System.Action<string> photoPosted;
	public static event System.Action<string> statusPosted;
	public static event System.Action<string> tweetCancelled;
	public static event System.Action<string> userSignIn;
	public static event System.Action<string> twitterUnavailable;
	public static event System.Action<string> tweetUnauthorize;
	#endregion

	#region MonoBehaviour methods
	void Awake() {
		// set the name of the gameobject to the name of the class.
		// this is how the iOS code knows where to call native messages.
		gameObject.name = this.GetType().ToString();
		// Keeps the object across scene loads, so native messages still find it under its class
		// name.
		DontDestroyOnLoad(this);
	}
	#endregion

	#region public message methods
	public void PhotoPostingCompleted(string output) {
		Debug.Log("#Twiiter:User photo posted");
		// The null check covers an event with no subscribers. The events are static, so
		// subscribers stay attached until they remove themselves.
		if(photoPosted != null)
			photoPosted(output);
	}
	public void StatusPostingCompleted(string output) {
		Debug.Log("#Twiiter:User status Posted");
		if(statusPosted != null)
			statusPosted(output);
	}
	public void CancelledByUser(string output) {
		Debug.Log("#Twiiter:posting is cancelled by User");
		if(tweetCancelled != null) 
			tweetCancelled(output);

	}
	public void UserAuthorized(string output) {
		Debug.Log("#Twiiter:Valid User");
		if(userSignIn != null)
			userSignIn(output);
	}
	public void UserUnauthorized(string output) {
		Debug.Log("#Twiiter:Twitter Error");
		if(tweetUnauthorize != null)
			tweetUnauthorize(output);
	}
	public void TwitterDisable(string output) {
		Debug.Log("#Twiiter:iOS is :" + output);
		if(twitterUnavailable != null)
			twitterUnavailable(output);
	}
	#endregion
}
