/*
 * Builds the gameplay overlays. Each method loads a prefab from Resources and instantiates it. It
 * parents the object under the centre UI anchor from Main.Instance, sets unit scale and a fixed or
 * caller-given local position, then pushes it onto the inherited mStack, increments mTopOfStack
 * and sets mIsUIActive. The hourly bonus, store and free gold panels are also passed to
 * DontDestroyOnLoad. The store method returns its StorePanelUI, and the tutorial methods return
 * the created GameObject so callers can wire or remove it.
 */
using UnityEngine;

public class GamePlayUIManager : BasicUIManager
{
    public GamePlayUIManager() : base()
    {
    }

    public void InitializePausePanel()
    {
        // The prefab must exist at this Resources path, because the result of the as cast is used
        // right away through its transform.
        GameObject pausePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/FightScene/PausePanel")) as GameObject;

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(pausePanel.transform, uiAnchor.transform);
        pausePanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // A z of -5 matches the revive popup; the other panels here use -19, -10, 0 and -20.
        pausePanel.transform.localPosition = new Vector3(0, 0, -5.0f);

        // These three updates repeat at the end of every method, so each new panel becomes the
        // stack top and marks the UI active.
        mStack.Add(pausePanel);
        ++mTopOfStack;
        mIsUIActive = true;
    }

    // Debug UI
    public void InitializeDebugFontPanel()
    {
        GameObject debugFontPanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Misc/SystemFontDebug")) as GameObject;

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(debugFontPanel.transform, uiAnchor.transform);
        debugFontPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        debugFontPanel.transform.localPosition = new Vector3(0, 0, -19);

        mStack.Add(debugFontPanel);
        ++mTopOfStack;
        mIsUIActive = true;
    }

    // Hourly bonus UI
    public void InitializeHourlyBonus()
    {
        GameObject popUpPanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Bonus/HourlyBonus")) as GameObject;
        // Unlike the pause, revive and tutorial panels, this one goes to DontDestroyOnLoad, and
        // that call happens before it is parented under the anchor.
        GameObject.DontDestroyOnLoad(popUpPanel);
        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(popUpPanel.transform, uiAnchor.transform);
        popUpPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        popUpPanel.transform.localPosition = new Vector3(0, 0, -10);

        mStack.Add(popUpPanel);
        ++mTopOfStack;
        mIsUIActive = true;
    }

    // Second Chance Panel
    public void InitializeRevivePanel(bool timedOut)
    {
        GameObject revivePopUp = GameObject.Instantiate(Resources.Load("Core/Prefabs/Popups/RevivePopUp")) as GameObject;
        // The title depends on timedOut: true shows the time_out_title string and false shows
        // SecondChanceTitle. A direct child named Title carrying a UISysFontLabel must exist.
        revivePopUp.transform.FindChild("Title").GetComponent<UISysFontLabel>().Text = timedOut ? LocaleManager.GetString("time_out_title") : LocaleManager.GetString("SecondChanceTitle");

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(revivePopUp.transform, uiAnchor.transform);
        revivePopUp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        revivePopUp.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

        mStack.Add(revivePopUp);
        ++mTopOfStack;
        mIsUIActive = true;
    }

    // Store UI
    public StorePanelUI InitializeInGameStorePanel()
    {
        GameObject storePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/StorePanel")) as GameObject;
        GameObject.DontDestroyOnLoad(storePanel);

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(storePanel.transform, uiAnchor.transform);
        storePanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        storePanel.transform.localPosition = new Vector3(0, 0, 0);

        mStack.Add(storePanel);
        ++mTopOfStack;
        mIsUIActive = true;

        // The search covers children, so the component may sit below the root. If none is found
        // the state is not set and null is returned.
        StorePanelUI storePanelUI = storePanel.GetComponentInChildren<StorePanelUI>();
        if (storePanelUI != null)
        {
            storePanelUI.State = UIState.BANK;
        }

        // Records on the shared player profile that the store was opened from the game screen.
        Main.Instance.playerProfile.ParentScreenName = "game";

        return storePanelUI;
    }

    public void InitializeFreeGoldPanel()
    {
        GameObject storePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/FreeGoldPanel")) as GameObject;
        GameObject.DontDestroyOnLoad(storePanel);

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(storePanel.transform, uiAnchor.transform);
        storePanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        storePanel.transform.localPosition = new Vector3(0, 0, 0);

        mStack.Add(storePanel);
        ++mTopOfStack;
        mIsUIActive = true;
    }

    /// <summary>
    /// DON'T USE THIS
    /// FOR TUTORIAL ONLY!!!
    /// </summary>

    // tutorial ui
    public GameObject ShowAttackHint(string text, string dir)
    {
        GameObject hud = GameObject.Instantiate(Resources.Load("Core/Prefabs/Popups/TutorialAttackHint")) as GameObject;

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(hud.transform, uiAnchor.transform);
        hud.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // Raised 50 units above the anchor centre.
        hud.transform.localPosition = new Vector3(0, 50, -20);

        UISysFontLabel text_label = hud.GetComponentInChildren<UISysFontLabel>();
        // The text parameter is a localisation key, not display text.
        text_label.Text = LocaleManager.GetString(text);

        // Arrow is searched at any depth. Without it, or outside a FightScene, the hint is shown
        // unrotated.
        GameObject arrow = UnityUtils.findChildRecursively(hud, "Arrow");
        FightScene fs = Main.Instance.CurrentGameMode as FightScene;
        if (arrow != null && fs != null)
        {
            // dir serves both as the gesture pattern id and, below, as the animation clip name, so
            // one string picks both.
            GesturePattern gesturePattern = fs.GestureController.GetGesturePatternById(dir, GesturePattern.eDifficulty.Simple);
            // Rotates about z only, by the Simple pattern's IconAngle; for example, an IconAngle
            // of 90 turns the arrow a quarter turn in world space.
            Quaternion arrowRotation = Quaternion.Euler(0.0f, 0.0f, gesturePattern.IconAngle);
            arrow.transform.rotation = arrowRotation;
        }

        Animation animation = hud.GetComponentInChildren<Animation>();
        if (animation != null)
        {
            animation.Play(dir);
        }

        mStack.Add(hud);
        ++mTopOfStack;
        mIsUIActive = true;

        return hud;
    }

    /// <summary>
    /// DON'T USE THIS
    /// FOR TUTORIAL ONLY!!!
    /// </summary>

    // tutorial ui
    public GameObject ShowTutorialHint(string text, Vector3 position)
    {
        GameObject hud = GameObject.Instantiate(Resources.Load("Core/Prefabs/Popups/TutorialHint")) as GameObject;

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(hud.transform, uiAnchor.transform);
        hud.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The caller supplies the local position relative to the centre anchor.
        hud.transform.localPosition = position;

        // Find checks only direct children, so Label must be an immediate child, unlike the
        // recursive Arrow lookup in ShowAttackHint.
        UISysFontLabel text_label = hud.transform.Find("Label").GetComponent<UISysFontLabel>();

        text_label.Text = LocaleManager.GetString(text);

        mStack.Add(hud);
        ++mTopOfStack;
        mIsUIActive = true;

        return hud;
    }

    /// <summary>
    /// DON'T USE THIS
    /// FOR TUTORIAL ONLY!!!
    /// </summary>

    // tutorial ui
    public GameObject ShowTutorialHintOk(string text, Vector3 position, UIImageButton.OnEvent onButtonReleased)
    {
        GameObject hud = GameObject.Instantiate(Resources.Load("Core/Prefabs/Popups/TutorialHintOkButton")) as GameObject;

        UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(hud.transform, uiAnchor.transform);
        hud.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        hud.transform.localPosition = position;

        UISysFontLabel text_label = hud.transform.Find("Label").GetComponent<UISysFontLabel>();

        text_label.Text = LocaleManager.GetString(text);

        UIImageButton button = hud.GetComponentInChildren<UIImageButton>();
        // The callback receives HintOk as its user data.
        button.SetOnReleased(onButtonReleased, "HintOk");

        mStack.Add(hud);
        ++mTopOfStack;
        mIsUIActive = true;

        return hud;
    }
}
