/*
 * Swaps the target sprite for the button's enabled, selected and pressed states, and reports
 * presses and releases to registered delegates and to the tutorial. OnPress records where the
 * pointer went down and sets mProcessRelease. For draggable buttons it keeps that flag only if the
 * pointer moved within a tolerance. OnRelease fires the released callback once while the flag is
 * set, then clears it. OnEnable pushes buttons with certain names onto Main's back stack once the
 * home screen is flagged as loaded, and OnRelease pops them when they are on top.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Image Button")]
[ExecuteInEditMode]
public class UIImageButton : MonoBehaviour
{
    /// <summary>
    /// Handlers receive the button and the user data string given when they were registered.
    /// </summary>
    public delegate void OnEvent(UIImageButton button, string userData);

   
    public UISprite target;

    public string normalSprite;
     
    public string hoverSprite;  
    public string pressedSprite;
    public string selectedSprite;
     
    public string disabledSprite;
     
    private Color mPrevColor;
    public bool makePixelPerfect;

    private bool mSelected;

    private OnEvent onPressedDelegate;
    private string onPressedUserData;

    public bool MakePixelPerfect
    {
        get { return makePixelPerfect; }
        set { makePixelPerfect = value; }
    }

    public bool isDragable;
    private OnEvent onReleasedDelegate;
    public string OnReleasedUserData;
    /// <summary>
    /// Set on press and cleared by hovering off, by a drag beyond tolerance, on enable, or after
    /// the release callback runs; it gates both the release callback and the sprite restore in
    /// OnPress.
    /// </summary>
    private bool mProcessRelease;

    /// <summary>
    /// Pointer position at press time, compared against the pointer position at release to detect a
    /// drag.
    /// </summary>
    private Vector3 mStartPosition;
    /// <summary>
    /// Screen-pixel distances; the touch value applies only when running on iPhone.
    /// </summary>
    private float mDragToleranceMouse = 5f;
    private float mDragToleranceTouch = 40f;

    public string OnHeldDownUserData { get; set; }

    /// <summary>
    /// Whether the collider is enabled and the widget can be interacted with.
    /// </summary>

    public bool isEnabled
    {
        get
        {
            // A missing collider counts as disabled, so the setter below does nothing on such an
            // object.
            Collider col = collider;
            return col && col.enabled;
        }
        set
        {
            Collider col = collider;
            if (!col) return;

            // The sprite is refreshed only on a real change.
            if (col.enabled != value)
            {
                col.enabled = value;
                UpdateImage();
            }
        }
    }

    /// <summary>
    /// Whether the collider is enabled and the widget can be interacted with.
    /// </summary>

    public bool enableCollider
    {
        // Unlike isEnabled, this toggles the collider without refreshing the sprite.
        set { var cl = collider; if (!cl) return; if (cl.enabled != value) { cl.enabled = value; } }
    }

    public bool Selected
    {
        get { return mSelected; }
        set
        {
            mSelected = value;
            UpdateImage();
        }
    }

    private void Awake()
    {
        if (target == null)
        {
            // Falls back to the first UISprite in the children when none was assigned.
            target = GetComponentInChildren<UISprite>();
        }

        mStartPosition = Input.mousePosition;
    }

    private void OnEnable()
    {
        UpdateImage();

        // Enabling the button with this name sets the flag that gates the back-stack push below,
        // for this button and every one enabled later.
        if (name.Equals("ButtonAndroidGifting"))
        {
            Main.homeScreenLoaded = true;
        }

        HdDebug.Log("---- ----------------On Enable: " + name);

        if (Main.homeScreenLoaded)
        {
            // This name list must match the one in OnRelease, or pushed buttons are never popped.
            if (name.Equals("ButtonBack") || name.Equals("CloseButton") || name.Equals("PauseButton")
            || name.Equals("Resume") || name.Equals("FightButton") || name.Equals("NextButton")
            || name.Equals("Collect") || name.Equals("Next"))
            {
                Main.Instance.backStack.Push(this);

                HdDebug.Log("---- Pushed to Stack: " + name);
            }
        }

        // Drops any release left pending from before the button was disabled.
        mProcessRelease = false;
    }

    private void UpdateImage()
    {
        if (target != null)
        {
            if (isEnabled)
            {
                if (mSelected)
                {
                    // Without a selected sprite, a selected button shows the pressed sprite.
                    if (!string.IsNullOrEmpty(selectedSprite))
                        target.spriteName = selectedSprite;
                    else
                        target.spriteName = pressedSprite;
                }
                else
                {
                    target.spriteName = normalSprite;
                    mStartPosition = Input.mousePosition;
                }
            }
            else
            {
                target.spriteName = disabledSprite;
                mStartPosition = Input.mousePosition;
            }

            if (makePixelPerfect)
            {
                target.MakePixelPerfect();
            }
        }
    }

    private void OnHover(bool isOver)
    {
        if (isEnabled && target != null)
        {
            // Hovering never shows hoverSprite; it shows the normal sprite, or the selected one
            // when selected.
            string spriteName = normalSprite;
            if (mSelected && !string.IsNullOrEmpty(selectedSprite))
            {
                spriteName = selectedSprite;
            }
            target.spriteName = spriteName;

            if (makePixelPerfect)
            {
                target.MakePixelPerfect();
            }

            // Moving off the button cancels a pending release, so releasing elsewhere fires
            // nothing.
            if (mProcessRelease && !isOver)
            {
                mProcessRelease = false;
            }
        }
    }

    private void OnRelease(bool released)
    {
        if(name.Equals("ButtonBack") || name.Equals("CloseButton") || name.Equals("PauseButton")
            || name.Equals("Resume") || name.Equals("FightButton") || name.Equals("NextButton") 
            || name.Equals("Collect") || name.Equals("Next"))
        {
            // Pops only when this button's name is on top; if another tracked button was pushed
            // later, the stack is left unchanged.
            if (Main.Instance.backStack.Count > 0 && name.Equals(Main.Instance.backStack.Peek().name))
            {
                HdDebug.Log("---- Removing from stack: " + name);
                Main.Instance.backStack.Pop();
            }
                
        }
        if (name.Equals("Close"))
        {
            // Close discards every Collect and Next entry on top and stops at the first entry with
            // another name.
            while (Main.Instance.backStack.Count > 0 && (Main.Instance.backStack.Peek().name.Equals("Collect") || Main.Instance.backStack.Peek().name.Equals("Next")))
            {
                Main.Instance.backStack.Pop();
            }
        }

        // For draggable buttons the flag here is the one OnPress(false) decided from the drag
        // distance.
        if (isDragable)
        {
            if (mProcessRelease)
            {

                if (Singleton<TutorialManager>.Instance.IsEnabled)
                {
                    Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(TutorialData.eCondition.ButtonReleased, gameObject.name);
                }

                if (onReleasedDelegate != null) 
                {                  
                    onReleasedDelegate(this, OnReleasedUserData);
                }
                mProcessRelease = false;
            }
        }
        else if (mProcessRelease)
        {

            if (Singleton<TutorialManager>.Instance.IsEnabled)
            {
                Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(TutorialData.eCondition.ButtonReleased, gameObject.name);
            }


            if (onReleasedDelegate != null)
            {
                onReleasedDelegate(this, OnReleasedUserData);
            }
            mProcessRelease = false;
        }
    }

    private void OnPress(bool pressed)
    {
               
        if (isDragable)
        {
        
            if (pressed)
            {
                mStartPosition = Input.mousePosition;
            }
            else
            {
                float dragTolerance = Application.platform == RuntimePlatform.IPhonePlayer ? mDragToleranceTouch : mDragToleranceMouse;
                // Example: a press at (100,100) released at (103,104) is 5 pixels away, within the
                // mouse tolerance of 5, so the release counts; at (104,104) it is about 5.66
                // pixels and is treated as a drag.
                if ((mStartPosition - Input.mousePosition).magnitude <= dragTolerance)
                {
                    mStartPosition = Input.mousePosition;
                    mProcessRelease = true;
                }
                else
                {
                    mStartPosition = Input.mousePosition;
                    mProcessRelease = false;
                }
            }
        }

        // A press notifies the tutorial, shows the pressed sprite, then calls the pressed handler.
        if (pressed)
        {
            if (Singleton<TutorialManager>.Instance.IsEnabled)
            {
                Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(TutorialData.eCondition.ButtonPressed, gameObject.name);
            }

            if (target != null)
            {
                target.spriteName = pressedSprite;
            }
            if (makePixelPerfect)
            {
                if (target != null)
                {
                    target.MakePixelPerfect();
                }
            }

            if (onPressedDelegate != null)
            {
                onPressedDelegate(this, onPressedUserData);
            }
            // Arms the release for every button; for draggable ones the release branch above
            // re-decides it.
            mProcessRelease = true;
        }
        else
        {
            if (mProcessRelease)
            {
                // Restores the normal, selected or disabled sprite only when the release still
                // counts, so after a drag the pressed sprite stays.
                UpdateImage();
            }
        }
    }

    /// <summary>
    /// Registering replaces any earlier handler; only one pressed handler is kept.
    /// </summary>
    public void SetOnPressed(OnEvent func, string userData = null)
    {
        onPressedDelegate = func;
        onPressedUserData = userData;

    }

    /// <summary>
    /// The user data is stored in the public field, so assigning that field later changes what the
    /// handler receives.
    /// </summary>
    public void SetOnReleased(OnEvent func, string userData)
    {
        onReleasedDelegate = func;
        OnReleasedUserData = userData;
    }
}
