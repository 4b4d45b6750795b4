// The Android back key closes the screen on top (options, world map, cut scene, fight pause); on the iPhone
// the Android-only gifting button and back-key stack are absent.
using Xunit;

public class PlatformTests
{
    [Fact]
    public void AndroidBackKeyClosesEachScreenAndIPhoneHasNoAndroidParts()
    {
        using (GameRun game = new GameRun())
        {
            // The four escapes close, in order, the options panel (screen 1), the world map back
            // to the front end (screen 2), the prefight cut scene (only logged, as
            // NAV.SKIPPED_CUT_SCENE) and the fight, which they pause (screen 3 shows Resume).
            string android = game.Play("frames 200;click OptionButton;key escape;frames 2;screen;click NextButton;" +
                "key escape;frames 2;screen;click NextButton;click HeroSelection;click Tap;click Fight;key escape;frames 2;" +
                "wait 8;click FightButton;wait 1;key escape;frames 2;screen");
            // Play without a platform argument shows the Android gifting button, so this run
            // stands for Android.
            Assert.Contains("ButtonAndroidGifting [button]", Screens.At(android, 1));
            Assert.DoesNotContain("OptionPanel/Title", Screens.At(android, 1));
            Assert.Contains("FrontEndMain(Clone)/BottomAnchorObjects/Next/NextButton [button]", Screens.At(android, 2));
            Assert.DoesNotContain("WorldMapPanel(Clone)", Screens.At(android, 2));
            Assert.Contains("NAV.SKIPPED_CUT_SCENE. labour1_prefight", android);
            Assert.Contains("PausePanel(Clone)/Buttons/Resume [button]", Screens.At(android, 3));
        }
        using (GameRun game = new GameRun())
        {
            // On the iPhone the escape finds the back-key stack empty ("---- Stack empty"), so the
            // world map stays open.
            string iphone = game.Play("frames 200;click NextButton;key escape;frames 2;screen", "IPhonePlayer");
            Assert.DoesNotContain("ButtonAndroidGifting", iphone);
            Assert.Contains("---- Stack empty", iphone);
            Assert.Contains("WorldMapPanel(Clone)", Screens.At(iphone, 1));
        }
    }
}
