// Energy in the top bar: a battle after the tutorial spends one, hard currency refills it, and on the next start
// the time passed since the last spend gives it back (the refill interval set short through the user settings overlay).
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Jobs
{
    public class EnergyTests
    {
        const string Battle = "click HeroSelection;click Tap;click Fight;frames 150;click SkipButton;frames 100;" +
            "click FightButton;frames 30;wait 150;click NextButton;frames 100;" +
            "click CutSceneRoot(Clone)/BottomRight/NextButton;frames 20;click CutSceneRoot(Clone)/BottomRight/NextButton;frames 20;";

        static int Energy(string screen)
        {
            return Regex.Matches(screen, "EnergySegment\\(Clone\\) sprite \"(green|yellow|red)_").Count;
        }

        [Fact]
        public void BattleSpendsEnergyHardCurrencyAndTimeRefillIt()
        {
            using (GameRun game = new GameRun())
            {
                string output = game.Play("frames 200;click NextButton;" + Battle + "screen;" + Battle + "screen;" +
                    "click ButtonEnergy;frames 10;click Yes;frames 10;click Yes;frames 10;screen;" + Battle + "screen");
                Assert.Equal(10, Energy(Screens.At(output, 1)));
                string spent = Screens.At(output, 2);
                Assert.Equal(9, Energy(spent));
                Assert.Contains("ValueHC text \"20\"", spent);
                string bought = Screens.At(output, 3);
                Assert.Equal(10, Energy(bought));
                Assert.Contains("ValueHC text \"10\"", bought);
                Assert.Equal(9, Energy(Screens.At(output, 4)));

                File.WriteAllText(Path.Combine(game.DataPath, "user_settings.xml"),
                    "<settings><item><id>EnergyReplenishIntervalSeconds</id><value>2</value></item></settings>");
                Thread.Sleep(3000);
                Assert.Equal(10, Energy(Screens.At(game.Play("frames 200;click NextButton;frames 30;screen"), 1)));
            }
        }
    }
}
