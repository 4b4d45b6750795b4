// Gesture recognition: the swipe's direction from the GestureData.xml bounds and minimum amplitude.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Joins the "engine" collection, so xUnit runs these tests one at a time with the other tests that
/// share the process-wide game booted by InProcessGame.
/// </summary>
[Collection("engine")]
public class GestureTests
{
    /// <summary>
    /// Records each swipe and pattern the gesture reports; the other input callbacks do nothing
    /// here.
    /// </summary>
    class Sink : IInputInterface
    {
        public List<Gesture.GestureData> Swipes = new List<Gesture.GestureData>();
        public List<GesturePattern> Patterns = new List<GesturePattern>();
        public void setGestureData(Gesture.GestureData data) { Swipes.Add(data); }
        public void SetGesturePattern(GesturePattern pattern) { Patterns.Add(pattern); }
        public void buttonPressed(CombatEnums.Buttons buttonType) { }
        public void buttonReleased() { }
        public void StaminaChangedHandler(float curStamina, float maxStamina) { }
        public void EnableButtons(bool enable) { }
        public void EnableDodge(CombatEnums.DodgeDirection direction, bool enable) { }
        public void EnableBlock(bool enable) { }
        public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed) { }
        public void BlockPressed(bool pressed) { }
        public void BlockDamage() { }
        public void handledInput(InputController.PossibleInputs input) { }
    }

    /// <summary>
    /// Drives one gesture: Start at the first point, Process every later point with false (the
    /// pattern test passes true), then Finish. Returns the first swipe's direction, or null when
    /// none was reported.
    /// </summary>
    static CombatEnums.Direction? Swipe(GestureController controller, params Vector2[] path)
    {
        Gesture gesture = new Gesture(controller);
        Sink sink = new Sink();
        gesture.SetInputInterface(sink);
        gesture.Start(path[0]);
        for (int i = 1; i < path.Length; i++)
        {
            gesture.Process(path[i], false);
        }
        gesture.Finish();
        // After Finish the gesture takes no input until the next Start.
        gesture.Process(new Vector2(0f, -500f), false);
        // The extra point after Finish would read as Down, so a second swipe here means the
        // gesture still took input after Finish.
        Assert.True(sink.Swipes.Count <= 1);
        return sink.Swipes.Count == 0 ? (CombatEnums.Direction?)null : sink.Swipes[0].direction;
    }

    /// <summary>
    /// Reads GestureData.xml from the Resources folder next to the test binaries, so
    /// MinimumAmplitude and the direction bounds come from the game's data.
    /// </summary>
    static GestureController Load()
    {
        Resources.RootPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        GestureController controller = new GestureController(null);
        controller.OnDataLoaded(Resources.Load("BundleData/Config/ConfigCore/GestureData"), "GestureData.xml", null);
        return controller;
    }

    [Fact]
    public void SwipesAreReadAsOneDirectionOnceLongEnough()
    {
        GestureController controller = Load();
        // The moves below are sized around this 40: a move of 100 passes it and a move of 30 does
        // not.
        Assert.Equal(40f, controller.MinimumAmplitude);

        Vector2 o = new Vector2(100f, 100f);
        // A straight move of 100 to the right is 2.5 times the amplitude and reads as Right.
        Assert.Equal(CombatEnums.Direction.Right, Swipe(controller, o, o + new Vector2(100f, 0f)));
        // Too short, then long enough: only the first long move counts, a later turn is ignored.
        Assert.Equal(CombatEnums.Direction.UpLeft, Swipe(controller, o, o + new Vector2(-20f, 20f), o + new Vector2(-50f, 50f), o + new Vector2(0f, -200f)));
        // Length 30 stays under 40, so no swipe is reported and Swipe returns null.
        Assert.Null(Swipe(controller, o, o + new Vector2(30f, 0f)));
        // Down wraps across +-180 degrees; the other directions end at the data's bounds.
        Assert.Equal(CombatEnums.Direction.Down, Swipe(controller, o, o + new Vector2(10f, -100f)));
        // This mirrors the previous move: leaning slightly left of straight down also reads as
        // Down.
        Assert.Equal(CombatEnums.Direction.Down, Swipe(controller, o, o + new Vector2(-10f, -100f)));
        // This is the Up/UpRight bound, 22.5 degrees clockwise from straight up; x is sin and y is
        // cos, so the angle is measured from up towards right.
        float bound = 22.5f * Mathf.Deg2Rad;
        // This is 0.001 rad inside the bound at length 100, so it reads as Up.
        Assert.Equal(CombatEnums.Direction.Up, Swipe(controller, o, o + new Vector2(Mathf.Sin(bound - 0.001f), Mathf.Cos(bound - 0.001f)) * 100f));
        // This is 0.001 rad past the bound, so it reads as UpRight.
        Assert.Equal(CombatEnums.Direction.UpRight, Swipe(controller, o, o + new Vector2(Mathf.Sin(bound + 0.001f), Mathf.Cos(bound + 0.001f)) * 100f));
    }

    [Fact]
    public void PatternSwipesListEachDirectionHeldLongEnough()
    {
        InProcessGame.Boot();
        GestureController controller = Load();
        Gesture gesture = new Gesture(controller);
        Sink sink = new Sink();
        gesture.SetInputInterface(sink);
        gesture.Start(Vector2.zero);
        Vector2 at = Vector2.zero;
        // Each long stroke counts once; a turn counts once it runs past the minimum amplitude.
        foreach (Vector2 step in new[] { new Vector2(20f, 0f), new Vector2(0f, -20f), new Vector2(-20f, 0f) })
        {
            // Each 20-unit step is half the amplitude, so a stroke passes 40 on its second step;
            // ten steps make a 200-unit stroke.
            for (int i = 0; i < 10; i++)
            {
                at += step;
                gesture.Process(at, true);
            }
        }
        // The last reported pattern is the one compared with the data's "RightDownLeft" Hard
        // pattern, with one quadrant for each stroke.
        GesturePattern drawn = sink.Patterns[sink.Patterns.Count - 1];
        Assert.Equal(controller.GetGesturePatternById("RightDownLeft", GesturePattern.eDifficulty.Hard).Directions, drawn.Directions);
        Assert.Equal(3, drawn.Quadrants.Length);
        // With Process given true, the strokes reach the sink only as patterns, never as single
        // swipes.
        Assert.Empty(sink.Swipes);
    }
}
