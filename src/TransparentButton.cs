/*
 * Dims or restores a fixed set of NGUI sprites together, so that a button built from several
 * sprites looks faded as a whole.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransparentButton : MonoBehaviour 
{
	public List<UISprite> mAllSprites;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// True multiplies each alpha by 0.4, so 1 becomes 0.4 and a second call gives 0.16; false
	/// restores each sprite's prevColor.
	/// </summary>
	public void ApplyAlphaToImage(bool applyAlpha)
	{
		for(int i=0; i<mAllSprites.Count; ++i)
		{
			if(applyAlpha)
			{
				Color currentColor = mAllSprites[i].color;
				currentColor.a *= 0.4f;
				mAllSprites[i].color = currentColor;
			}
			else
			{
				mAllSprites[i].color = mAllSprites[i].prevColor;
			}
		}
	}
}
