using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Splash screen UI Manager.
/// </summary>
public class SplashScreenUIManager : BasicUIManager
{
    /// <summary>
    /// The time for each screen.
    /// </summary>
    private float mTimeForEachScreen;
    private float mCurrentTime;

    /// <summary>
    /// The m current UIS prite.
    /// </summary>
    private UISprite mCurrentUISprite;

    /// <summary>
    /// The m current UI background sprite.
    /// </summary>
    private UISprite mCurrentUIBackgroundSprite;

    /// <summary>
    /// The m item stack.
    /// </summary>
    private List<Item> mItemStack;
    private Item mCurrentItem;

    /// <summary>
    /// The m state.
    /// </summary>
    private eState mState;
    private bool mCanSkip;

    /// <summary>
    /// Initializes a new instance of the <see cref="SplashScreenUIManager"/> class.
    /// </summary>
    /// <param name="timeForEachScreen">Time for each screen.</param>
    public SplashScreenUIManager(float timeForEachScreen, bool canSkip)
    {
        mTimeForEachScreen = timeForEachScreen;

        // Init vars.
        mCurrentTime = 0.0f;
        mItemStack = new List<Item>();
        mState = eState.Start;
        mCanSkip = canSkip;
    }

    /// <summary>
    /// Adds the screen.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="parent">Parent.</param>
    public void AddScreen(string path, Transform parent)
    {
        SetVisibilityOfTOS(false);

        Item item;
        item = new Item();
        item.mType = Item.eType.Screen;
        item.mPath = path;
        item.mParentTransform = parent;
        mItemStack.Add(item);
    }

    /// <summary>
    /// Adds the video.
    /// </summary>
    /// <param name="path">Path.</param>
    public void AddVideo(string path)
    {
        Item item;
        item = new Item();
        item.mType = Item.eType.Video;
        item.mPath = path;
        mItemStack.Add(item);
    }

    /// <summary>
    /// Update the specified deltaTime.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public void Update(float deltaTime)
    {
        if (mCanSkip)
        {
            if ((Input.touchCount > 0) || (Input.GetMouseButtonDown(0)))
            {
                mItemStack.Clear();
                if (mState != eState.Finishing)
                {
                    this.SetState(eState.Stop);
                }
            }
        }

        HdFadeInOut fadeInOut = HdNGui.Instance.FadeInOut;

        switch (mState)
        {
            case eState.FadeOut:
                {
                    AddMessage("Fading out.");
                    fadeInOut.FadeOut(0.25f, OnFadeOut);
                    this.SetState(eState.FadingOut);
                }
                break;

            case eState.FadeIn:
                {
                    AddMessage("Fading in.");
                    fadeInOut.FadeIn(0.25f, OnFadeIn);
                    this.SetState(eState.FadingIn);
                }
                break;

            #region eState.Start
            case eState.Start:
                {
                    // No items, end process.
                    if (mItemStack.Count == 0)
                    {
                        AddMessage("Final Fading in.");
                        fadeInOut.FadeIn(0.25f, this.OnFinished);

                        ResourceManager resourceManager = Singleton<ResourceManager>.Instance;
                        resourceManager.ClearAll();

                        this.SetState(eState.Finishing);
                    }
                    // There's more items to load.
                    else
                    {
                        mCurrentItem = mItemStack[0];
                        mItemStack.RemoveAt(0);
                        mCurrentTime = 0;

                        // Based on the current item type, process.
                        switch (mCurrentItem.mType)
                        {
                            // Show a screen.
                            case Item.eType.Screen:
                                string path = mCurrentItem.mPath;
                                AddMessage(string.Format("Displaying screen {0}...", path));
                                GameObject newUIObj = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
                                newUIObj.transform.parent = mCurrentItem.mParentTransform;
                                newUIObj.transform.localScale = new Vector3(1, 1, 1);
                                newUIObj.transform.localPosition = new Vector3(0, 0, -5.0f);

                                // Show the screen.
                                newUIObj.SetActive(true);

                                // Add the obj. into stack for final destroying. (After all images shown.)
                                mStack.Add(newUIObj);
                                mTopOfStack++;

                                this.SetState(eState.FadeIn);
                                break;

                            // Play a video.
                            case Item.eType.Video:
                                string movieName = mCurrentItem.mPath;
                                AddMessage(string.Format("Playing video {0}...", movieName));
                                Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
                                AddMessage(string.Format("Finished playing video {0}.", movieName));
                                this.SetState(eState.Stop);
                                break;
                        }

                        break;
                    }
                }
                break;
            #endregion
            case eState.Running:
                mCurrentTime += deltaTime;
                if (mCurrentTime >= mTimeForEachScreen)
                {
                    this.SetState(eState.FadeOut);
                }
                break;

            case eState.Stop:
                {
                    // Destroy the latest image.
                    switch (mCurrentItem.mType)
                    {
                        case Item.eType.Screen:
                            DestroyTOS();
                            break;
                    }

                    this.SetState(eState.Start);
                }
                break;

            case eState.Finishing:
                break;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is finishing.
    /// </summary>
    /// <value><c>true</c> if this instance is finishing; otherwise, <c>false</c>.</value>
    public bool IsFinishing
    {
        get
        {
            return (mState == eState.Finishing);
        }
    }

    public bool IsFinished
    {
        get
        {
            return (mState == eState.Finished);
        }
    }

    /// <summary>
    /// Checks the and update sprites.
    /// </summary>
    private void CheckAndUpdateSprites()
    {
        // Sprite 1.
        if (mCurrentUIBackgroundSprite == null)
        {
            mCurrentUIBackgroundSprite = mStack[mTopOfStack].gameObject.transform.FindChild("Background").GetComponent<UISprite>();
        }

        // Sprite 2.
        if (mCurrentUISprite == null)
        {
            mCurrentUISprite = mStack[mTopOfStack].gameObject.transform.FindChild("Sprite").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Raises the fade out event.
    /// </summary>
    private void OnFadeOut()
    {
        AddMessage("Faded out.");

        this.SetState(eState.Stop);
    }

    /// <summary>
    /// Raises the fade in event.
    /// </summary>
    private void OnFadeIn()
    {
        AddMessage("Faded in.");

        this.SetState(eState.Running);
    }

    /// <summary>
    /// Raises the finished event.
    /// </summary>
    private void OnFinished()
    {
        this.SetState(eState.Finished);
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="state">State.</param>
    private void SetState(eState state)
    {
        AddMessage(string.Format("Set state: {0} from {1}.", state, mState));

        mState = state;
    }

    /// <summary>
    /// Adds the message.
    /// </summary>
    /// <param name="text">Text.</param>
    private void AddMessage(string text)
    {
    }

    /// <summary>
    /// The splash screen states.
    /// </summary>
    private enum eState
    {
        Start,
        FadeIn,
        FadingIn,
        Running,
        FadeOut,
        FadingOut,
        Stop,
        Finishing,
        Finished
    }

    private struct Item
    {
        public Transform mParentTransform;
        public string mPath;
        public eType mType;
        public enum eType
        {
            Screen,
            Video,
        }
    };
}
