/*
 * Configures an NGUI sprite for animation and wires a set of buttons to control it. Start finds or
 * adds a UISpriteAnimation, sets it to 30 frames per second and assigns the atlas. It then points
 * every button at ProcesssButtons, which maps the PLAY and PAUSE button IDs to the playback
 * methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatedSprite : MonoBehaviour {

	public int mNumberOfIteration;
	public float mSpeed;
	public List<UIButton> mAllButtons = new List<UIButton>();
	public UIAtlas mSpriteAtlas;
	public string mNamePrefix;

	public UISprite mGUISpriteComponent;
	private UISpriteAnimation mNGUIAnimationComponent;

	// Use this for initialization
	void Start ()
	{
		mNGUIAnimationComponent = gameObject.GetComponentInChildren<UISpriteAnimation>();
		// Animation setup runs only when both the sprite and the atlas are assigned. A component
		// added here goes on the sprite's own GameObject, not on this one.
		if ((mGUISpriteComponent != null) && (mSpriteAtlas != null))
		{
			if (mNGUIAnimationComponent == null)
			{
				mNGUIAnimationComponent = mGUISpriteComponent.gameObject.AddComponent<UISpriteAnimation>();
			}

			mNGUIAnimationComponent.framesPerSecond = 30;
			mGUISpriteComponent.atlas = mSpriteAtlas;
		}

		for (int sIndex = 0; sIndex < mAllButtons.Count; sIndex++)
		{
			mAllButtons[sIndex].SetDelegate(new UIButton.OnButtonPressed(ProcesssButtons), string.Empty);
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void PlayAnimation(int startFrame, int endFrame, bool isPingPong)
	{
	}

	public void PlayAnimation(int startFrame, int totalIteration)
	{
	}

	public void PlayAnimation(int totalIteration)
	{
	}

	public void StopAnimation()
	{
	}

	private void ProcesssButtons(UIButton button, string buttonID, string data)
	{
		// Button IDs other than PLAY and PAUSE are ignored.
		switch (buttonID)
		{
			case "PLAY":
			{
				PlayAnimation(mNumberOfIteration);
			}break;

			case "PAUSE":
			{
				StopAnimation();
			}break;
		}
	}
}
