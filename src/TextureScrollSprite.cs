/*
 * Animates a UIScrollSprite through a sheet of equal-size images by moving the sprite's start UV
 * between a start and an end UV. SetParams must run first: it pushes the start UV, the per-image
 * UV size and the atlas to the sprite, derives the step size and resets the counters. A
 * ScrollSprite overload then turns scrolling on. Each OnRenderObject call advances the UV, either
 * on every call or, without linear transition, after enough accumulated time, and writes the new
 * start UV back to the sprite. Scrolling stops once the iteration count passes the limit, and a
 * limit of -1 means it never stops.
 */
using System;
using UnityEngine;


[Serializable]
public class TextureScrollSprite
{
	public float mUCoordinateStart;
	public float mVCoordinateStart;
	
	public float mUCoordinateEnd;
	public float mVCoordinateEnd;
	
	/// <summary>
	/// Size of one image in UV units; it is both the step between images and the UV rectangle size
	/// the sprite samples.
	/// </summary>
	public float mImageWidthInUVSpace;
	public float mImageHeightInUVSpace;
	
	public bool mIsVertical; // else considered for horizontal
	/// <summary>
	/// Used as the time per image when deriving the step size, but UpdateImmediateTransition
	/// compares against 1 / mTime, so there it acts as steps per second.
	/// </summary>
	public float mTime;
	
	public int mTotalImages;	
	public UIScrollSprite mScrollSprite;
	public bool mLinearTransition;
	
	private Vector2 mUVCoordinates;
	/// <summary>
	/// UV distance added once per update call, not scaled by frame time; a width of 0.25 and mTime
	/// of 0.5 give 0.5 per step.
	/// </summary>
	private float mUVDistPerSecond;
	
	private bool mScroll;
	private int mCurrentIteration;
	/// <summary>
	/// A value of -1 means no limit; otherwise scrolling stops when mCurrentIteration exceeds it.
	/// </summary>
	private int mTotalIteration;
	private float mStartIndexU;
	private float mStartIndexV;
	
	private int mCurrentImageId;
	private float mCurrentTime;
	
	public void SetParams(UIAtlas imageAtlas)
	{
		mScrollSprite.StartUV = new Vector2 (mUCoordinateStart, mVCoordinateStart);
		mScrollSprite.UVOffset = new Vector2 (mImageWidthInUVSpace, mImageHeightInUVSpace);
		mScrollSprite.atlas = imageAtlas;
		
		mUVCoordinates = Vector2.zero;
		
		// The lower bound keeps mTime at least 0.01 so the divisions below never divide by zero; 0
		// or a negative value becomes 0.01.
		mTime = Mathf.Clamp (mTime, 0.01f, mTime);
		
		if (mIsVertical)
		{
			mUVDistPerSecond = mImageHeightInUVSpace / mTime * 1.0f;
		}
		else
		{
			mUVDistPerSecond = mImageWidthInUVSpace / mTime * 1.0f;
		}
		
		// No limit until a ScrollSprite overload sets one.
		mTotalIteration = -1;
		mStartIndexU = mUCoordinateStart;
		mStartIndexV = mVCoordinateStart;
		
		mCurrentImageId = 0;
		mCurrentIteration = 0;
		mCurrentTime = 0;
	}
	
	public void OnRenderObject ()
	{
		if(!mScroll)
		{
			return;
		}
		
		if(mLinearTransition)
		{
			UpdateLinearTransition();
		}
		else
		{
			UpdateImmediateTransition();
		}
	}
	
	/// <summary>
	/// Moves one step along the scroll axis per call and counts an iteration each time the position
	/// passes the next image boundary. At the end of a line the position returns to the line start
	/// and, if another line fits before the end UV, moves one image size across.
	/// </summary>
	public void UpdateLinearTransition()
	{
		if(mIsVertical)
		{
			mStartIndexV += mUVDistPerSecond;
			if(mStartIndexV >= mImageHeightInUVSpace * (mCurrentImageId + 1))
			{
				++mCurrentIteration;
				++mCurrentImageId;
			}
			if(mStartIndexV > mVCoordinateEnd - mImageHeightInUVSpace)	// This is end of the column so back to start
			{
				if(mStartIndexU + mImageWidthInUVSpace < mUCoordinateEnd)	// there is next column to that
				{
					mStartIndexU += mImageWidthInUVSpace;	// Next column
				}
				mStartIndexV = mVCoordinateStart; 
			}			
		}
		else
		{
			mStartIndexU += mUVDistPerSecond;

			// With a start U of 0 and a width of 0.25, the first step of 0.25 reaches 0.25 * (0 +
			// 1), so the image id becomes 1 and one iteration is counted.
			if(mStartIndexU >= mImageWidthInUVSpace * (mCurrentImageId + 1))
			{
				++mCurrentIteration;
				++mCurrentImageId;
			}
			if(mStartIndexU >= mUCoordinateEnd - mImageWidthInUVSpace)	// This is end of the row so back to start
			{
				if(mStartIndexV + mImageHeightInUVSpace < mVCoordinateEnd)	// there is next row to that
				{
					mStartIndexV += mImageHeightInUVSpace;	// Next row
				}
				mStartIndexU = mUCoordinateStart;
			}
		}
		
		// The second test keeps a limit of -1 running forever.
		if(mCurrentIteration > mTotalIteration && mTotalIteration > -1)
		{
			mScroll = false;
		}
		
		
		// Restarts the boundary tests at the first image after mTotalImages images.
		if(mCurrentImageId == mTotalImages)
		{
			mCurrentImageId = 0;
		}
		
		mUVCoordinates.x = mStartIndexU;
		mUVCoordinates.y = mStartIndexV;
		
		mScrollSprite.StartUV = mUVCoordinates;
	}
	
	public void UpdateImmediateTransition()
	{
		mCurrentTime += Time.deltaTime;
		
		// With mTime 4 this fires every 0.25 seconds.
		if(mCurrentTime >= (1.0f / mTime))
		{
			UpdateLinearTransition();
			// Reset rather than subtracted, so time beyond the threshold is dropped.
			mCurrentTime = 0;
		}
	}
	
	public void PauseScroll()
	{
		mScroll = false;
	}
	
	public void SetScrollingTime(float time)
	{
		mTime = Mathf.Clamp (time, 0.01f, time);
		
		if (mIsVertical)
		{
			mUVDistPerSecond = mImageHeightInUVSpace / mTime;
		}
		else
		{
			mUVDistPerSecond = mImageWidthInUVSpace / mTime;
		}
		
	}
	
	/// <summary>
	/// If endIndex is below startIndex, the unsigned difference cast to int is negative (2 - 5
	/// gives -3), so the limit test never passes and scrolling runs with no limit.
	/// </summary>
	public void ScrollSprite(uint startIndex, uint endIndex, bool pingpong)
	{
		if(mIsVertical)
		{
			mStartIndexV = mVCoordinateStart + (mImageHeightInUVSpace * startIndex);
		}
		else
		{
			mStartIndexU = mUCoordinateStart + (mImageWidthInUVSpace * startIndex);
		}
		
		mScroll = true;
		
		mCurrentIteration = 0;
		
		mTotalIteration = (int)(endIndex-startIndex);
	}
	
	public void ScrollSprite(uint startIndex, int totalNumberOfIteration)
	{
		if(mIsVertical)
		{
			mStartIndexV = mVCoordinateStart + (mImageHeightInUVSpace * startIndex);
		}
		else
		{
			mStartIndexU = mUCoordinateStart + (mImageWidthInUVSpace * startIndex);
		}
		
		mScroll = true;
		
		mCurrentIteration = 0;
		
		mTotalIteration = totalNumberOfIteration;
	
		mCurrentTime = 0;
		
	}
	
	/// <summary>
	/// Keeps the current UV position and only resets the counters.
	/// </summary>
	public void ScrollSprite(int totalNumberOfIteration)
	{
		mScroll = true;
		
		mCurrentIteration = 0;
		
		mTotalIteration = totalNumberOfIteration;

		mCurrentTime = 0;
		
	}
	
	public void ScrollSprite()
	{
		mScroll = true;
		
		mCurrentIteration = 0;

		mCurrentTime = 0;
	}
}
