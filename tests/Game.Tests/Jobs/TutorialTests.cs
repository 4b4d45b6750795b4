// The tutorial from a new profile to its end: the welcome hint on the map, the first-fight hint, the
// tutorial-complete event, and no tutorial again on a second start.
using Xunit;

public class TutorialTests
{
    [Fact]
    public void NewProfileShowsEachHintOnceThenTheTutorialEndsAndStaysEnded()
    {
        using (GameRun game = new GameRun())
        {
            string first = game.Play("frames 45;screen;frames 155;click NextButton;click HeroSelection;click Tap;click Fight;" +
                "click SkipButton;wait 2;screen;wait 5");
            Assert.Contains("TutorialHint(Clone)/Label text \"Pick a mission on the map to begin.\"", Screens.At(first, 1));
            Assert.Contains("TutorialHint(Clone)/Label text \"Swipe to attack, hold to block.\"", Screens.At(first, 2));
            string afterHint = first.Substring(first.LastIndexOf("> wait 5"));
            Assert.Contains("PROG.TUTORIAL_COMPLETED", afterHint);
            Assert.Contains("TUTORIAL_STEP_COMPLETED. First_Fight_Tutorial", afterHint);

            string second = game.Play("frames 200;screen;click NextButton;click HeroSelection;click Tap;click Fight;" +
                "click SkipButton;wait 2;screen");
            Assert.DoesNotContain("TutorialHint", second);
            Assert.DoesNotContain("TUTORIAL_STEP_COMPLETED", second);
        }
    }
}
