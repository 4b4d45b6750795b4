/*
 * Resizes NGUI elements once, on Start, to fit the current screen. It first picks a target width,
 * height and position. At a virtual resolution of exactly 1024x768 it uses the inspector values;
 * otherwise, unless Main asks for manual sizing, it takes a width from the screen and this
 * object's name. If any target is non-zero, it applies them to the optional collider, the drag
 * panel clip, the grid cells and position, every listed texture, sprite and button, and one extra
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIScaleScript : MonoBehaviour
{
    public UnityEngine.GameObject mCollider;
    public UnityEngine.GameObject mGrid;

    public List<UnityEngine.GameObject> mAllTextures;
    public List<UnityEngine.GameObject> mAllButtons;
    public List<UnityEngine.GameObject> mAllSprites;

    public GameObject mDragPanel;

    public GameObject mUnityObject;

    /// <summary>
    /// Read only when the virtual resolution is 1024x768; a zero vector leaves positions alone.
    /// </summary>
    public Vector3 mPositionIn1024X768 = Vector3.zero;
    public Vector3 mPositionIn1136X640 = Vector3.zero;

    /// <summary>
    /// A zero width or height means that axis keeps its current value.
    /// </summary>
    public float mWidth1024X768 = 0;
    public float mWidth1136X640 = 0;
    public float mHeight1024X768 = 0;
    public float mHeight1136X640 = 0;
    
    // Use this for initialization
    void Start()
    {
        float mWidth = 0;
        float mHeight = 0;
        Vector3 mPosition = Vector3.zero;
        
        // Both virtual dimensions must match exactly; any other virtual size falls through to the
        // name-based rules.
        if (Singleton<HdNGui>.Instance.GetVirtualHeight() == 768 && Singleton<HdNGui>.Instance.GetVirtualWidth() == 1024)
        {
            mWidth = mWidth1024X768;
            mHeight = mHeight1024X768;
            mPosition = mPositionIn1024X768;
        }
        else if ( !Main.Instance.ManualScreenSizeNeeded() )
        {
            // Switches on this GameObject's name. In this branch height stays 0 and position stays
            // zero, so only widths change. When ManualScreenSizeNeeded is true nothing is set and
            // no element is touched.
            switch (name)
            {
                case "Background":
                case "Bg":
                case "BottomTexture":
                case "LabourBG": //This is the labour scene background that needs to be stretched
                    // Screens at least 960 by 640 use their own width, while smaller ones are
                    // widened by 1.333; for example, 800 wide gives 1066.4.
                    if (Screen.width >= 960 && Screen.height >= 640 )
                    {
                        mWidth = Screen.width;
                    }
                    else
                    {
                        mWidth = Screen.width * 1.333f;
                    }
                    break;
                case "GridAnchor":
                case "ScrollBackground":
                    if (Screen.width >= 960 && Screen.height >= 640 )
                    {
                        mWidth = Screen.width;
                    }
                    else
                    {
                        mWidth = Screen.width * 1.333f;
                    }

                    // Drag Range
                    GameObject drag = GameObject.Find("Drag");
                    // Sets the clip width of a scene object named Drag, which must carry a
                    // UIPanel, to the device width scaled to a 640-high frame. If GetScreenWidth
                    // returns 2048 on a 2048 by 1536 screen, the clip becomes 853.3.
                    if (drag != null)
                    {
                        UIPanel mPanel = drag.GetComponent<UIPanel>();

                        HdDebug.Log("DDD: Drag Range = " +mPanel.clipRange);

                        mPanel.clipRange = new Vector4(mPanel.clipRange.x, mPanel.clipRange.y, AJavaTools.DeviceInfo.GetScreenWidth() * 640f / Screen.height, mPanel.clipRange.w);
                        HdDebug.Log("DDD: Drag Range Changed = " + mPanel.clipRange);
                    }
                    break;
                case "RightPanel":
                    // Uses the inspector width whatever the screen size.
                    mWidth = mWidth1024X768;
                    HdDebug.Log("DDD: Width = " +mWidth + " / " + mWidth1024X768);
                    break;
                case "WorldMapBackground":
                    if (Screen.width >= 960 && Screen.height >= 640)
                    {
                        mWidth = Screen.width;
                    }
                    else
                    {
                        mWidth = Screen.width * 1.333f;
                    }
                    
                    HdDebug.Log("DDD: WorldMapBackground = " + mWidth);
                    break;
                default:
                    // Any other name takes the raw screen width.
                    mWidth = Screen.width;
                    break;

            }
        }

        // Skips every change when no target was chosen.
        if (mWidth != 0 || mHeight != 0 || mPosition != Vector3.zero)
        {
            if (mCollider != null)
            {
                // The z scale is forced to 1.0 for each element scaled this way.
                Vector3 vScale = new Vector3(mWidth, mHeight, 1.0f);
                // Keeps the larger value: a current 1200 with a target of 1136 stays 1200, while a
                // current 900 becomes 1136.
                if (mCollider.transform.localScale.x > mWidth || mWidth <= 0)
                {
                    vScale.x = mCollider.transform.localScale.x;
                }

                if (mCollider.transform.localScale.y > mHeight || mHeight <= 0)
                {
                    vScale.y = mCollider.transform.localScale.y;
                }
                mCollider.transform.localScale = vScale;
            }

            if (mDragPanel != null)
            {
                UIPanel mPanel = mDragPanel.GetComponent<UIPanel>();
                if (mPanel != null)
                {
                    Vector4 vScale = mPanel.clipRange;
                    // Clip width and height are replaced whenever the target is positive, even
                    // when that shrinks them.
                    vScale.z = mWidth > 0 ? mWidth : vScale.z;
                    vScale.w = mHeight > 0 ? mHeight : vScale.w;
                    mPanel.clipRange = vScale;
                }
            }

            if (mGrid != null)
            {
                UIGrid mMapGrid = mGrid.GetComponent<UIGrid>();
                if (mMapGrid != null)
                {
                    // Cells already at least 1024 wide or 768 high are left as they are.
                    if (mMapGrid.cellWidth < 1024 && mWidth > 0)
                    {
                        mMapGrid.cellWidth = mWidth;
                    }
                    if (mMapGrid.cellHeight < 768 && mHeight > 0)
                    {
                        mMapGrid.cellHeight = mHeight;
                    }
                    if (mPosition != Vector3.zero)
                    {
                        mGrid.transform.localPosition = mPosition;
                    }
                }
            }

            // The three lists are indexed without null checks, so each must be assigned, even if
            // empty.
            for (int i = 0; i < mAllTextures.Count; ++i)
            {
                UITexture mTexture = mAllTextures[i].GetComponent<UITexture>();
                if (mTexture != null)
                {
                    Vector3 vScale = new Vector3(mWidth, mHeight, 1.0f);

                    // Unlike the other elements, texture width takes any positive target and so
                    // can shrink; height still only grows.
                    if (mWidth <= 0)
                    {
                        vScale.x = mTexture.transform.localScale.x;
                    }

                    if (mTexture.transform.localScale.y > mHeight || mHeight <= 0)
                    {
                        vScale.y = mTexture.transform.localScale.y;
                    }
                    mTexture.transform.localScale = vScale;
                    if (mPosition != Vector3.zero)
                    {
                        mAllTextures[i].transform.localPosition = mPosition;
                    }
                }
            }
            for (int i = 0; i < mAllSprites.Count; ++i)
            {
                UISprite mSprite = mAllSprites[i].GetComponent<UISprite>();
                if (mSprite != null)
                {
                    Vector3 vScale = new Vector3(mWidth, mHeight, 1.0f);

                    if (mSprite.transform.localScale.x > mWidth || mWidth <= 0)
                    {
                        vScale.x = mSprite.transform.localScale.x;
                    }

                    if (mSprite.transform.localScale.y > mHeight || mHeight <= 0)
                    {
                        vScale.y = mSprite.transform.localScale.y;
                    }
                    mSprite.transform.localScale = vScale;
                    if (mPosition != Vector3.zero)
                    {
                        mAllSprites[i].transform.localPosition = mPosition;
                    }
                }
            }
            for (int i = 0; i < mAllButtons.Count; ++i)
            {
                // Scales the first UISprite found on or under each button. The position goes to
                // the button itself even when no sprite is found.
                UISprite mSprite = mAllButtons[i].GetComponentInChildren<UISprite>();
                if (mSprite != null)
                {
                    Vector3 vScale = new Vector3(mWidth, mHeight, 1.0f);

                    if (mSprite.transform.localScale.x > mWidth || mWidth <= 0)
                    {
                        vScale.x = mSprite.transform.localScale.x;
                    }

                    if (mSprite.transform.localScale.y > mHeight || mHeight <= 0)
                    {
                        vScale.y = mSprite.transform.localScale.y;
                    }
                    mSprite.transform.localScale = vScale;
                }
                if (mPosition != Vector3.zero)
                {
                    mAllButtons[i].transform.localPosition = mPosition;
                }
            }
            // The single extra object gets the same grow-only scale rule and position override.
            if (mUnityObject != null)
            {
                Vector3 vScale = new Vector3(mWidth, mHeight, 1.0f);
                if ( mUnityObject.transform.localScale.x > mWidth || mWidth <= 0)
                {
                    vScale.x =  mUnityObject.transform.localScale.x;
                }

                if ( mUnityObject.transform.localScale.y > mHeight || mHeight <= 0)
                {
                    vScale.y =  mUnityObject.transform.localScale.y;
                }
                mUnityObject.transform.localScale = vScale;
                if (mPosition != Vector3.zero)
                {
                    mUnityObject.transform.localPosition = mPosition;
                }
            }
        }
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
