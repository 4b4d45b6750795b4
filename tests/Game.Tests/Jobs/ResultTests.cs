// Job 4: the results of a lost story battle reach the player: the consolation is added to the soft currency shown on
// the world map and saved in the profile, and the battle stays the open one.
using System.IO;
using System.Text;
using Xunit;

public class ResultTests
{
    [Fact]
    public void LossConsolationIsKeptAndTheBattleStaysOpen()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play("frames 200;click NextButton;click HeroSelection;click Tap;click Fight;frames 150;" +
                "click SkipButton;frames 100;click FightButton;frames 30;wait 150;click NextButton;frames 100;" +
                "click CutSceneRoot(Clone)/BottomRight/NextButton;frames 20;click CutSceneRoot(Clone)/BottomRight/NextButton;frames 20;screen");
            string map = Screens.At(output, 1);
            Assert.Contains("MainUITopBar(Clone)/AnchorTopRight/ValueSC text \"525\"", map);
            Assert.Contains("StoryBattleObject(Clone)/MissionInfo text \"0/3\"", map);
            Assert.Contains("StoryBattleRoot/Data text \"1/3\"", map);
            byte[] saved = File.ReadAllBytes(Path.Combine(game.DataPath, "auto.bin"));
            HdSwizzle.decode(saved, saved.Length);
            Assert.Contains("<SoftCurrency>525</SoftCurrency>", Encoding.UTF8.GetString(saved));
        }
    }
}
