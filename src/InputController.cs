/*
 * Queues HUD button presses and gesture notifications as entries in a list, then sends them to the
 * player interface once timing and gesture rules allow. Update follows only the first touch: a
 * touch begin resets the timer and marks input as down. A touch end that moved less than the
 * device threshold dispatches at once, then clearInput releases held dodges and blocks and empties
 * the list. Button handlers report to the active tutorial before queuing. SetupHudInput must run
 * before Update does anything, and the pause and skip callbacks must be registered before those
 * inputs are dispatched.
 */
using System;
using System.Collections;
using UnityEngine;

public class InputController : IInputInterface {

    /// <summary>
    /// None is a sentinel; inputRuleResolver uses it when the list has fewer than two entries.
    /// </summary>
    public enum PossibleInputs {
        DodgeLeft = 0,
        DodgeRight = 1,
        Block = 2,
        Scratch = 3,
        Pause = 4,
        Skip = 5,
        PotionMenu = 6,
        HealthPotion = 7,
        PowerAttackBuffPotion = 8,
        StaminaBuffPotion = 9,
        Pattern = 10,
        PlayerCombo = 11,
        None = 12,
    }

    private const int MAX_TOUCHES = 5;

    /// <summary>
    /// Real seconds since the current touch began, counted only while a button entry is queued;
    /// inputRuleResolver compares it with _buttonDelay.
    /// </summary>
    private float _buttonPressMicroTimmer;
    private float _buttonDelay = 0.1f;
    private Vector3 _touchStartPosition;
    private Vector3 _touchEndPosition;
    public float _touchMovementThresholdEditor = 0.3f;
    /// <summary>
    /// Screen-pixel distance under which a release counts as a tap, compared squared: a 20 px move
    /// gives 400 &lt; 625, a tap; a 30 px move gives 900, not a tap.
    /// </summary>
    public float _touchMovementThresholdDevice = 25.0f;
    /// <summary>
    /// Set only by SetupHudInput; until then Update and handledInput do nothing.
    /// </summary>
    private bool mInitialized;
    private bool _canPause = true;

    /// <summary>
    /// Cleared on every touch begin; with _swipeHappened it decides in inputRuleResolver whether
    /// buttons or gestures may fire.
    /// </summary>
    private bool _isInsideButton;
    private bool _swipeHappened;
    private bool _inputDown;
    private bool _buttonPressed;
    /// <summary>
    /// Keeps the pause callback to one call per queued Pause entry, since ProcessInput never marks
    /// that entry handled.
    /// </summary>
    private bool _handledPause;

    /// <summary>
    /// A struct, so setting inputHandled on a copy has no effect until the copy is written back
    /// with _inputsPressed[i] = ..., as the code does.
    /// </summary>
    private struct InputInfo {
        public bool inputHandled;
        public PossibleInputs inputType;

        public InputInfo(PossibleInputs input) {
            this.inputHandled = false;
            this.inputType = input;
        }
    }
    /// <summary>
    /// Boxed InputInfo values in arrival order; inputRuleResolver reads the second-to-last entry,
    /// so order matters.
    /// </summary>
    private ArrayList _inputsPressed = new ArrayList();
    public Action<PotionMenuController.PotionMenuState> EventHandlePotionMenu;
    public Action EventPauseButtonPressed;

    private Gesture.GestureData _gestureData;
    private GesturePattern mGesturePattern;

    public bool CanPause {
        get { return _canPause; }
        set { _canPause = value; }
    }

    private IPlayerInput playerInterface;

    public void SetPlayerInterface(IPlayerInput playerInterface) {
        this.playerInterface = playerInterface;
    }

    public void SetupHudInput(
        UIImageButton leftButton,
        UIImageButton rightButton,
        UIImageButton blockButton,
        UIImageButton pauseButton,
        UIImageButton skipButton,
        UIImageButton comboButton) {

        // Each button's transform name is the message that the handler switches match, so renaming
        // a button object changes which case runs.
        leftButton.SetOnPressed(this.HUDButtonPressInputHandler, leftButton.transform.name);
        leftButton.SetOnReleased(this.HUDButtonReleaseInputHandler, leftButton.transform.name);
        rightButton.SetOnPressed(this.HUDButtonPressInputHandler, rightButton.transform.name);
        rightButton.SetOnReleased(this.HUDButtonReleaseInputHandler, rightButton.transform.name);

        blockButton.SetOnPressed(this.HUDButtonPressInputHandler, blockButton.transform.name);
        blockButton.SetOnReleased(this.HUDButtonReleaseInputHandler, blockButton.transform.name);

        pauseButton.SetOnPressed(this.HUDButtonPressInputHandler, pauseButton.transform.name);
        pauseButton.SetOnReleased(this.HUDButtonReleaseInputHandler, pauseButton.transform.name);

        skipButton.SetOnPressed(this.HUDButtonPressInputHandler, skipButton.transform.name);
        skipButton.SetOnReleased(this.HUDButtonReleaseInputHandler, skipButton.transform.name);

        // Combo uses the press handler but is hooked to release, so PlayerCombo is queued when the
        // finger lifts.
        comboButton.SetOnReleased(this.HUDButtonPressInputHandler, comboButton.transform.name);

        mInitialized = true;
    }

    public void Restart() {
        _canPause = true;
    }

    /// <summary>
    /// Pause and skip are queued on release, not on press; the pause event fires on every release,
    /// even when _canPause is false.
    /// </summary>
    private void HUDButtonReleaseInputHandler(UIImageButton button, string msg) {
        if (Singleton<TutorialManager>.Instance.IsEnabled) {
            Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(
                TutorialData.eCondition.ButtonReleased,
                msg
            );
        }

        switch (msg) {
            case "DodgeButtonLeft":
                break;
            case "DodgeButtonRight":
                break;
            case "BlockButton":
                break;
            case "PauseButton":
                if (EventPauseButtonPressed != null) {
                    EventPauseButtonPressed();
                }

                // The containsInput check keeps one entry per input type, so repeated releases
                // within one touch add nothing.
                if (this._canPause && !containsInput(PossibleInputs.Pause)) {
                    _buttonPressed = true;
                    _handledPause = false;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.Pause));
                }
                break;
            case "SkipButton":
                if (!containsInput(PossibleInputs.Skip)) {
                    _buttonPressed = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.Skip));
                }
                break;
            default:
                break;
        }
        // Passing true bypasses the timer, so the queued release is dispatched at once if a touch
        // is already down.
        ProcessInput(true);
    }

    //Button Pressed
    private void HUDButtonPressInputHandler(UIImageButton button, string msg) {
        // The tutorial hears every press before the switch, including presses that queue nothing.
        if (Singleton<TutorialManager>.Instance.IsEnabled) {
            Singleton<TutorialManager>.Instance.CurrentTutorial.OnUserAction(
                TutorialData.eCondition.ButtonPressed,
                msg
            );
        }

        switch (msg) {
            case "DodgeButtonLeft":
                // The dodge goes to the player at once with (true, true); the queued entry is sent
                // again by ProcessInput with (true, false).
                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, true, true);
                if (!containsInput(PossibleInputs.DodgeLeft)) {
                    _buttonPressed = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.DodgeLeft));
                }
                break;
            case "DodgeButtonRight":
                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, true, true);
                if (!containsInput(PossibleInputs.DodgeRight)) {
                    _buttonPressed = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.DodgeRight));
                }
                break;
            case "BlockButton":
                if (!containsInput(PossibleInputs.Block)) {
                    _buttonPressed = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.Block));
                }
                break;
            case "ComboButton":
                if (!containsInput(PossibleInputs.PlayerCombo)) {
                    _buttonPressed = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.PlayerCombo));
                }
                break;
            case "PauseButton": break;
            case "SkipButton": break;
            default: break;
        }
        // Bypasses the timer; it only acts when Update has already seen the touch begin and set
        // _inputDown.
        ProcessInput(true);
    }

    /// <summary>
    /// Linear scan over the boxed entries; the list holds only a few.
    /// </summary>
    private bool containsInput(PossibleInputs input) {
        for (int i = 0; i < _inputsPressed.Count; i++) {
            if (((InputInfo)_inputsPressed[i]).inputType == input) {
                return true;
            }
        }
        return false;
    }

    public delegate void pauseDelegate();

    public pauseDelegate _pauseFunction;

    public delegate void skipDelegate();

    public skipDelegate EventSkipFunction;

    public void registerPauseEvent(pauseDelegate pause) {
        _pauseFunction = pause;
    }

    public void registerSkipStageEvent(skipDelegate skip) {
        EventSkipFunction = skip;
    }

    /// <summary>
    /// Runs at every touch end: held dodges and block are released, a queued Skip fires its
    /// callback, and then the list is emptied.
    /// </summary>
    public void clearInput() {
        for (int i = 0; i < _inputsPressed.Count; i++) {
            switch (((InputInfo)_inputsPressed[i]).inputType) {
                case PossibleInputs.DodgeLeft:
                    playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, false, false);
                    break;
                case PossibleInputs.DodgeRight:
                    playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, false, false);
                    break;
                case PossibleInputs.Block:
                    playerInterface.HandleBlock(false);
                    break;
                case PossibleInputs.Pause:
                    //ignoring pause input
                    break;
                case PossibleInputs.Skip:
                    EventSkipFunction();
                    break;
                case PossibleInputs.HealthPotion:
                    break;
                case PossibleInputs.PowerAttackBuffPotion:
                    break;
                case PossibleInputs.StaminaBuffPotion:
                    break;
                case PossibleInputs.PotionMenu:
                    break;
                default:
                    break;
            }
        }
        _inputsPressed.Clear();
    }

    /// <summary>
    /// Dividing by timeScale turns the frame time into real time, so the button delay does not
    /// stretch in slow motion: deltaTime 0.01 at timeScale 0.5 adds 0.02. The timeScale &gt; 0
    /// guard avoids dividing by zero while time is stopped.
    /// </summary>
    public void Update(float deltaTime) {
        if (!mInitialized) {
            return;
        }

        if (_buttonPressed && Time.timeScale > 0) {
            _buttonPressMicroTimmer += deltaTime / Time.timeScale;
        }

        if (Input.touches.Length > 0) {
            // Only touch 0 is read; other fingers never start or end input.
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                _buttonPressMicroTimmer = 0.0f;
                _swipeHappened = false;
                _inputDown = true;
                _touchStartPosition.x = Input.GetTouch(0).position.x;
                _touchStartPosition.y = Input.GetTouch(0).position.y;
                _touchStartPosition.z = 0.0f;

                if (EventHandlePotionMenu != null) {
                    // Every new touch lowers the potion panel.
                    EventHandlePotionMenu(PotionMenuController.PotionMenuState.LoweringPanel);
                }
                _isInsideButton = false;
            }
        }

        if (Input.touches.Length > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended ||
                Input.GetTouch(0).phase == TouchPhase.Canceled) {
                _touchEndPosition.x = Input.GetTouch(0).position.x;
                _touchEndPosition.y = Input.GetTouch(0).position.y;
                _touchEndPosition.z = 0.0f;
                Vector3 delta = _touchEndPosition - _touchStartPosition;
                // For a tap, the timer is forced past the delay (0.1 + 1 = 1.1) before
                // dispatching; a larger move skips this dispatch, and the queued entries only get
                // released by clearInput.
                if (delta.sqrMagnitude < _touchMovementThresholdDevice * _touchMovementThresholdDevice) {
                    _buttonPressMicroTimmer = _buttonDelay + 1.0f;
                    ProcessInput(true);
                }
                clearInput();
                // Clearing these flags makes the per-frame ProcessInput do nothing until the next
                // touch begins.
                _inputDown = false;
                _buttonPressed = false;
            }
        }

        // The per-frame pass keeps the timer rule, so a button entry fires from here only after
        // more than 0.1 real seconds.
        ProcessInput(false);
    }

    /// <summary>
    /// Runs only with a player interface, a touch down, and a queued button or a swipe. Each
    /// unhandled entry that passes inputRuleResolver is dispatched. Only Scratch and Pattern get
    /// marked handled here, so other entries can fire again on later calls until handledInput marks
    /// them or the list is cleared.
    /// </summary>
    private void ProcessInput(bool ignoreTimmerRule) {
        if (playerInterface == null) {
            return;
        }
        if (_inputDown) {
            if (_buttonPressed || _swipeHappened) {
                for (int i = 0; i < _inputsPressed.Count; i++) {
                    InputInfo input = (InputInfo)_inputsPressed[i];
                    if (!input.inputHandled &&
                         inputRuleResolver(input.inputType, ignoreTimmerRule)) {
                        if (input.inputType == PossibleInputs.Scratch) {
                            input.inputHandled = true;
                            _inputsPressed[i] = input;
                        }
                        if (input.inputType == PossibleInputs.Pattern) {
                            //This is because we are ignoring it
                            input.inputHandled = true;
                            _inputsPressed[i] = input;
                        }
                        switch (input.inputType) {
                            case PossibleInputs.DodgeLeft:
                                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, true, false);
                                // Clearing the list drops Count to zero, which ends the loop, so
                                // entries after a dodge are dropped.
                                _inputsPressed.Clear();
                                break;
                            case PossibleInputs.DodgeRight:
                                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, true, false);
                                _inputsPressed.Clear();
                                break;
                            case PossibleInputs.Block:
                                // Sends true while a button is held in this touch and false for a
                                // swipe-only touch.
                                playerInterface.HandleBlock(_buttonPressed);
                                break;
                            case PossibleInputs.Scratch:
                                // Gestures go to the player only when no button was pressed during
                                // this touch.
                                if (!_buttonPressed) {
                                    playerInterface.HandleGesture(_gestureData);
                                }
                                break;
                            case PossibleInputs.Pattern:
                                if (!_buttonPressed) {
                                    playerInterface.HandleGesturePattern(mGesturePattern);
                                }
                                break;
                            case PossibleInputs.Pause:
                                if (!_handledPause)
                                {
                                    _handledPause = true;
                                    _pauseFunction();
                                }
                                break;
                            case PossibleInputs.PlayerCombo:
                                playerInterface.HandleCombo(true);
                                break;
                            case PossibleInputs.Skip:
                                EventSkipFunction();
                                break;
                            case PossibleInputs.PotionMenu:
                                EventHandlePotionMenu(PotionMenuController.PotionMenuState.RaisingPanel);
                                break;
                            case PossibleInputs.HealthPotion:
                                break;
                            case PossibleInputs.PowerAttackBuffPotion:
                                break;
                            case PossibleInputs.StaminaBuffPotion:
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets other code mark every entry of one type handled, which stops ProcessInput from sending
    /// it again in the same touch.
    /// </summary>
    public void handledInput(PossibleInputs input) {
        if (mInitialized) {
            for (int i = 0; i < _inputsPressed.Count; i++) {
                InputInfo inputInfo = (InputInfo)_inputsPressed[i];
                if (inputInfo.inputType == input) {
                    inputInfo.inputHandled = true;
                    _inputsPressed[i] = inputInfo;
                }
            }
        }
    }

    /// <summary>
    /// Button types pass when the timer exceeds _buttonDelay or the rule is ignored: a timer of
    /// 0.05 fails each frame but passes from a button handler. Gestures pass only on a swipe
    /// outside a button, and only when the list's second-to-last entry is not Pause or a dodge.
    /// With [DodgeLeft, Scratch] the Scratch is rejected; a lone Scratch sees None and passes.
    /// </summary>
    private bool inputRuleResolver(PossibleInputs inputType, bool ignoreTimmerRule) {
        bool result = false;
        switch (inputType) {
            case PossibleInputs.DodgeLeft:
            case PossibleInputs.DodgeRight:
            case PossibleInputs.Block:
            case PossibleInputs.Pause:
            case PossibleInputs.PotionMenu:
            case PossibleInputs.HealthPotion:
            case PossibleInputs.PowerAttackBuffPotion:
            case PossibleInputs.StaminaBuffPotion:
            case PossibleInputs.PlayerCombo:
                if (_swipeHappened && _isInsideButton) {
                    result = false;
                }
                if (_buttonPressMicroTimmer > _buttonDelay || ignoreTimmerRule) {
                    result = true;
                }
                else {
                    result = false;
                }
                break;

            case PossibleInputs.Scratch:
            case PossibleInputs.Pattern:
                if (_swipeHappened && !_isInsideButton) {
                    PossibleInputs lastInput = PossibleInputs.None;
                    if (_inputsPressed.Count > 1) {
                        lastInput = ((InputInfo)_inputsPressed[_inputsPressed.Count - 2]).inputType;
                    }
                    if (lastInput != PossibleInputs.Pause
                        && lastInput != PossibleInputs.DodgeLeft
                        && lastInput != PossibleInputs.DodgeRight) {

                        result = true;
                    }
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Each call queues a new entry without a duplicate check. Dispatch reads the stored field, so
    /// the latest pattern is the one sent.
    /// </summary>
    public void SetGesturePattern(GesturePattern info) {
        mGesturePattern = info;
        _swipeHappened = true;
        _inputsPressed.Add(new InputInfo(PossibleInputs.Pattern));
    }

    /// <summary>
    /// Like SetGesturePattern; every Scratch entry dispatched in a touch sends the most recent
    /// gesture data.
    /// </summary>
    public void setGestureData(Gesture.GestureData data) {
        _swipeHappened = true;
        _gestureData = data;
        _inputsPressed.Add(new InputInfo(PossibleInputs.Scratch));
    }

    public void buttonPressed(CombatEnums.Buttons buttonType) {
    }

    public void buttonReleased() {
    }

    public void StaminaChangedHandler(float curStamina, float maxStamina) {
    }

    public void EnableButtons(bool enable) {
    }

    public void EnableDodge(CombatEnums.DodgeDirection direction, bool enable) {
    }

    public void EnableBlock(bool enable) {
    }

    public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed) {
    }

    public void BlockPressed(bool pressed) {
    }

    public void BlockDamage() {
    }

    public void OnDestroy() {
    }


}
