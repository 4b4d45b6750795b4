/*
 * Drives a group of scrolling texture sprites that share one atlas. Start hands the atlas to every
 * sprite and hooks every button to ProcesssButtons. OnRenderObject forwards each render callback
 * to all sprites. The PLAY and PAUSE buttons start or pause scrolling on the whole group at once.
 */
using UnityEngine;
using System.Collections.Generic;


public class ScrollingChips : MonoBehaviour
{
	public UIAtlas mImageAtlas;
	public List<TextureScrollSprite> mAllSprites = new List<TextureScrollSprite>();

    public List<UIButton> mAllButtons = new List<UIButton>();

	// Use this for initialization
	void Start ()
    {
        for (int sIndex = 0; sIndex < mAllSprites.Count; sIndex++)
		{
            mAllSprites[sIndex].SetParams(mImageAtlas);
		}

        for (int sIndex = 0; sIndex < mAllButtons.Count; sIndex++)
        {
            mAllButtons[sIndex].SetDelegate(new UIButton.OnButtonPressed(ProcesssButtons), string.Empty);
        }

	}

    /// <summary>
    /// Unity calls this after the camera has rendered the scene; each sprite then draws through its
    /// own OnRenderObject, in list order.
    /// </summary>
    private void OnRenderObject()
    {
        for (int sIndex = 0; sIndex < mAllSprites.Count; sIndex++)
        {
			mAllSprites[sIndex].OnRenderObject();
        }
    }
	
    void ProcesssButtons(UIButton button, string buttonID, string data)
    {
        switch (buttonID)
        {
            case "PLAY":
                {
                    for (int sIndex = 0; sIndex < mAllSprites.Count; sIndex++)
                    {
                        mAllSprites[sIndex].ScrollSprite();
                    }
                } break;

            case "PAUSE":
                {
                    for (int sIndex = 0; sIndex < mAllSprites.Count; sIndex++)
                    {
                        mAllSprites[sIndex].PauseScroll();
                    }
                } break;
        }
    }

    TextureScrollSprite GettextureScrollProperties(int index)
    {
        // Returns null for an index at or past the end of the list.
        if (index < mAllSprites.Count)
        {
            return mAllSprites[index];
        }

        return null;
    }

}
