// Stand-in for NGUI: steps the UISprite on its object through the atlas sprites whose names start
// with namePrefix, framesPerSecond frames a second, with Time.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	UISprite mSprite;
	List<string> mFrames;
	float mDelta;
	int mIndex;

	void Update()
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<UISprite>();
		}
		if (mSprite == null || mSprite.atlas == null || framesPerSecond <= 0)
		{
			return;
		}
		if (mFrames == null)
		{
			mFrames = mSprite.atlas.GetListOfSprites(namePrefix);
		}
		if (mFrames.Count < 2)
		{
			return;
		}
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex + 1 >= mFrames.Count && !loop)
			{
				return;
			}
			mIndex = (mIndex + 1) % mFrames.Count;
			mSprite.spriteName = mFrames[mIndex];
		}
	}
}
