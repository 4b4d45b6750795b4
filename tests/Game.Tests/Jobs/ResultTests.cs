// The results of a lost story battle reach the player: the consolation is added to the soft currency shown on
// the world map and saved in the profile, and the battle stays the open one. A won contract-fight stage pays that
// stage's reward and offers the next stage; its hero was swapped into the team on the selection screen. A
// battle lost at time-out by a tagged team of two is restarted from the defeat screen and fought again, first hero first.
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
            string output = game.Play(FightTests.ToFight + "wait 150;click NextButton;frames 100;" +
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

    [Fact]
    public void ARestartAfterATimeOutBeginsTheBattleAgainWithTheTeamsFirstHero()
    {
        using (GameRun game = new GameRun())
        {
            // god mode keeps the team standing until the clock runs out; the debug menu's kill wins the first battle
            File.WriteAllText(Path.Combine(game.DataPath, "user_settings.xml"),
                "<settings><item><id>PlayerGodMode</id><value>True</value></item></settings>");
            string output = game.Play(FightTests.KilledToMapWithTydeus + "click HeroSelection;frames 30;click Tap;frames 30;click Fight;frames 150;click FightButton;frames 60;" +
                "click hero_tydeus_button;frames 90;wait 92;click Die;frames 200;" +
                "click ResultScreenDefeat(Clone)/BottomRight/RestartButton;frames 150;click FightButton;frames 60;screen;wait 3;screen");
            string restarted = Screens.At(output, 1);
            Assert.Contains("AnchorTop/PlayerName text \"Hercules\"", restarted);
            Assert.Contains("hero_hercules_button/Foreground sprite \"frame_silver_2\"", restarted);
            Assert.Contains("TimeText text \"88\"", restarted);
            Assert.Contains("TimeText text \"85\"", Screens.At(output, 2));
            Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("> click Die")));
        }
    }

    [Fact]
    public void AWonContractStagePaysItsRewardAndTheNextStageIsOffered()
    {
        using (FightTests.LiveRun game = new FightTests.LiveRun())
        {
            game.Send(FightTests.ToFight);
            game.Win();
            string team = game.Send("wait 8;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 30;" + FightTests.ToMapWithTydeus +
                "click ContractFightButton;frames 10;click HeroSelection;" +
                "frames 30;drop unlocked_hero_button_0 Team/TeamPoint0;frames 10;screen;click Fight;frames 150;click FightButton;frames 60");
            Assert.Contains("Team/TeamPoint0/unlocked_hero_button_0/NameLabel text \"Tydeus\"", team);
            game.Win();
            string result = game.Send("wait 8;screen;click ResultScreenVictory(Clone)/BottomRight/NextButton;frames 200;" +
                "click ContractFightButton;frames 10;click HeroSelection;frames 30;click Fight;frames 150;screen");
            Assert.Contains("Reward value:80", game.Log.ToString());
            Assert.Contains("ResultScreenVictory(Clone)/Right/Reward/SC/Amount text \"80\"", Screens.At(result, 1));
            Assert.Contains("CombatPrepareUI(Clone)/BottomLeft/Reward/SC/Amount text \"120\"", Screens.At(result, 2));
        }
    }
}
