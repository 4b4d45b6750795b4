/*
 * Asset holding an inspector-filled BGMData array, exposed read-only through BackgroundMusics,
 * which returns that same array rather than a copy.
 */
using UnityEngine;

/// <summary>
/// Scriptable object to store list of background musics
/// </summary>
public class BackgroundMusicList : ScriptableObject
{
	public BGMData[] _backgroundMusics;


	//Accessor
	public BGMData[] BackgroundMusics
	{
		get{ return this._backgroundMusics; }
	}
}
