// The fight's input rules (InputController) the block, dodge and attack jobs rest on: a dodge button reaches the player
// at once, and a swipe in the same touch is then no attack; a swipe with no button pressed is an attack gesture; a held
// block is let go when the finger lifts.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class InputRuleTests
{
    class Player : IPlayerInput
    {
        public List<string> Calls = new List<string>();
        public void HandleBlock(bool pressed) { Calls.Add("block " + pressed); }
        public void HandleDodge(CombatEnums.DodgeDirection direction, bool pressed, bool isTap) { Calls.Add("dodge " + direction + " " + pressed); }
        public void HandleGesturePattern(GesturePattern pattern) { Calls.Add("pattern"); }
        public void HandleGesture(Gesture.GestureData data) { Calls.Add("swipe " + data.direction); }
        public void HandleCombo(bool pressed) { Calls.Add("combo"); }
    }

    static readonly Vector2 Start = new Vector2(400f, 300f);

    // One touch: down, an optional button press on it, an optional swipe, then the finger lifted far from or at the start.
    static List<string> Touch(string button, bool swipe, bool moved)
    {
        InProcessGame.Boot();
        InputController input = new InputController();
        Player player = new Player();
        input.SetPlayerInterface(player);
        Dictionary<string, UIImageButton> buttons = new Dictionary<string, UIImageButton>();
        foreach (string name in new[] { "DodgeButtonLeft", "DodgeButtonRight", "BlockButton", "PauseButton", "SkipButton", "ComboButton" })
        {
            buttons[name] = new GameObject(name).AddComponent<UIImageButton>();
        }
        input.SetupHudInput(buttons["DodgeButtonLeft"], buttons["DodgeButtonRight"], buttons["BlockButton"], buttons["PauseButton"],
            buttons["SkipButton"], buttons["ComboButton"]);
        Frame(input, new Touch(0, Start, Vector2.zero, TouchPhase.Began));
        if (button != null)
        {
            UICamera.SimulatePress(buttons[button].gameObject, true);
        }
        if (swipe)
        {
            input.setGestureData(new Gesture.GestureData("swipe", CombatEnums.Direction.Up, 90f));
            Frame(input, new Touch(0, Start, Vector2.zero, TouchPhase.Moved));
        }
        Frame(input, new Touch(0, Start + (moved ? new Vector2(0f, 100f) : Vector2.zero), Vector2.zero, TouchPhase.Ended));
        Frame(input);
        return player.Calls;
    }

    // The touches of one engine frame, then the fight's input pass over them.
    static void Frame(InputController input, params Touch[] touches)
    {
        Input.SetTouches(touches);
        EngineLoop.Step(1f / 30f);
        input.Update(1f / 30f);
    }

    [Fact]
    public void ADodgeTakesTheTouchAndASwipeWithoutAButtonIsAnAttack()
    {
        Assert.Equal(new[] { "dodge Left True", "dodge Left True" }, Touch("DodgeButtonLeft", true, true));
        Assert.Equal(new[] { "swipe Up" }, Touch(null, true, true));
    }

    [Fact]
    public void ABlockHeldOverATapIsLetGoWhenTheFingerLifts()
    {
        // the queued block is sent again by the tap's own pass before the lift lets it go
        Assert.Equal(new[] { "block True", "block True", "block False" }, Touch("BlockButton", false, false));
    }
}
