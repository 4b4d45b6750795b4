/*
 * Pulses a button by turning on its child color and scale tweens, and resets the sprite to its
 * recorded color and scale when the pulse stops.
 */
using UnityEngine;

public class BattleButtonUI : MonoBehaviour
{
	private TweenColor mColorAnimation;

	private TweenScale mScaleAnimation;

	private Color mInitialColor;

	private Vector3 mInitialScale;

	private void Start()
	{
		// Caches the first child tweens with the sprite's starting color and scale, and keeps both
		// tweens off until SetAniamtion turns them on.
		if (mColorAnimation == null)
		{
			mColorAnimation = GetComponentInChildren<TweenColor>();
			mScaleAnimation = GetComponentInChildren<TweenScale>();
			mInitialColor = mColorAnimation.gameObject.GetComponent<UISprite>().color;
			mInitialScale = mColorAnimation.gameObject.transform.localScale;
			mColorAnimation.enabled = false;
			mScaleAnimation.enabled = false;
		}
	}

	private void Update()
	{
	}

	public void SetAniamtion(bool state)
	{
		// Does the same caching if this is called before Start has run.
		if (mColorAnimation == null)
		{
			mColorAnimation = GetComponentInChildren<TweenColor>();
			mScaleAnimation = GetComponentInChildren<TweenScale>();
			mInitialColor = mColorAnimation.gameObject.GetComponent<UISprite>().color;
			mInitialScale = mColorAnimation.gameObject.transform.localScale;
		}
		if (!state)
		{
			// Turning the tweens off would leave the sprite at whatever color and scale they last
			// reached, so the recorded values are put back first.
			mColorAnimation.gameObject.GetComponent<UISprite>().color = mInitialColor;
			mColorAnimation.gameObject.transform.localScale = mInitialScale;
		}
		mColorAnimation.enabled = state;
		mScaleAnimation.enabled = state;
	}
}
