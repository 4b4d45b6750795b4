// The first story battle's pre-fight cut scene: its lines shown one after another, then skipped into the fight.
using Xunit;

public class CutSceneTests
{
    [Fact]
    public void PreFightCutSceneShowsItsLinesAndSkipStartsTheFight()
    {
        using (GameRun game = new GameRun())
        {
            // The script goes from the front end into the first story battle and prints a screen
            // on the first line. NextButton then advances to the second line, and SkipButton
            // leaves the cut scene; a screen is printed after each.
            string output = game.Play("frames 200;click NextButton;click HeroSelection;click Tap;click Fight;wait 1;screen;" +
                "click NextButton;wait 1;screen;click SkipButton;wait 2;screen");
            string first = Screens.At(output, 1);
            Assert.Contains("CutSceneRoot(Clone)/Left/CutsceneCharacter(Clone)/Name text \"Hercules\"", first);
            Assert.Contains("SpeechBox(Clone)/Text text \"Stand aside, guard, or fall.\"", first);
            // The second line must not show before NextButton is clicked.
            Assert.DoesNotContain("The guard raises his sword.", first);
            string second = Screens.At(output, 2);
            Assert.Contains("SpeechBox(Clone)/Text text \"The guard raises his sword.\"", second);
            Assert.DoesNotContain("Stand aside", second);
            // The skip is logged with the scene's id, and the fight mode is created.
            Assert.Contains("NAV.SKIPPED_CUT_SCENE. labour1_prefight", output);
            Assert.Contains("Created GameMode : FightScene", output);
            // By the third screen the cut scene is gone and the combat HUD is up.
            Assert.DoesNotContain("CutSceneRoot", Screens.At(output, 3));
            Assert.Contains("CombatHUDPanel(Clone)", Screens.At(output, 3));
        }
    }
}
