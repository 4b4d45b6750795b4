// The first story battle fought from the Runner: won by blocks, swipes and a combo whose gestures are read
// from the game's log as a player reads them from the screen; the second won by a team of two, tagged in the fight,
// with the level-up it brings; the boss battle's second enemy brought in when the first falls; a held block, pause, resume and quit;
// dodges with the dodge buttons; a parry answered along the hint's arrow, after a wrong one. The fight's
// camera, effects and sounds run without an error in the log.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class FightTests
{
    internal const string ToFight = "frames 200;click NextButton;click HeroSelection;click Tap;click Fight;frames 150;" +
        "click SkipButton;frames 100;click FightButton;frames 30;";

    // From the first battle's victory screen to the world map: Tydeus's joining popup and cut scene answered.
    internal const string ToMapWithTydeus = "click ResultScreenVictory(Clone)/BottomRight/NextButton;frames 200;" +
        "click PopUpSingleButton(Clone)/Yes;frames 30;click CutSceneRoot(Clone)/BottomRight/NextButton;frames 60;";

    // The debug menu's kill (its Combat menu): the enemy on stage falls. The first battle won with it, then the world map.
    internal const string DebugKill = "mouse 10 10;mouse 40 8;mouse 70 16;frames 300;wait 8;";
    internal const string KilledToMapWithTydeus = ToFight + DebugKill + "click PreResultChallengeScreen(Clone)/Bottom/Next;frames 30;" +
        ToMapWithTydeus;

    static string Timer(string screen)
    {
        return Regex.Match(screen, "TimeText text \"(\\d+)\"").Groups[1].Value;
    }

    // The Runner played command by command: Send returns what the commands printed ("frames 0" marks the end).
    // A run made on another run's GameRun starts the game again on its saved data.
    internal sealed class LiveRun : IDisposable
    {
        readonly GameRun mGame;
        readonly bool mOwnsGame;
        readonly Process mProcess;
        public readonly StringBuilder Log = new StringBuilder();

        public LiveRun(GameRun game = null, string platform = "Android")
        {
            mOwnsGame = game == null;
            mGame = game ?? new GameRun();
            mProcess = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --platform {1} --data \"{2}\"",
                Path.Combine(AppContext.BaseDirectory, "Runner.dll"), platform, mGame.DataPath))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            });
        }

        public string Send(string commands)
        {
            mProcess.StandardInput.Write(commands.Replace(';', '\n') + "\nframes 0\n");
            mProcess.StandardInput.Flush();
            StringBuilder output = new StringBuilder();
            string line;
            // a game stuck in a frame is stopped after three minutes, so the test fails instead of hanging
            using (new System.Threading.Timer(_ => { try { mProcess.Kill(); } catch (InvalidOperationException) { } }, null, 180000, -1))
            {
                while ((line = mProcess.StandardOutput.ReadLine()) != null && line != "> frames 0")
                {
                    output.Append(line).Append('\n');
                }
            }
            Log.Append(output);
            return output.ToString();
        }

        // For replies that come in real time (the server stand-in) while frames run faster: the commands are sent again,
        // a quarter second apart, until the log holds the text (at most ten seconds).
        public string SendUntil(string commands, string expected)
        {
            string output = "";
            for (int i = 0; i < 40 && !Log.ToString().Contains(expected); i++)
            {
                output = Send(commands);
                System.Threading.Thread.Sleep(250);
            }
            return output;
        }

        public void Dispose()
        {
            mProcess.StandardInput.Write("quit\n");
            mProcess.StandardInput.Close();
            if (!mProcess.WaitForExit(30000))
            {
                mProcess.Kill();
            }
            if (mOwnsGame)
            {
                mGame.Dispose();
            }
        }

        // Fights until a result screen shows: blocks and swipes, and each combo's gestures answered as the log prints them.
        public void Win()
        {
            string screen = "";
            for (int round = 0; round < 40 && !screen.Contains("ResultScreen"); round++)
            {
                screen = Send("screen");
                if (!screen.Contains("ComboButton/ComboButton [button]\n"))
                {
                    Send("click BlockButton;hold 1.5;swipe up;swipe left;swipe up");
                    continue;
                }
                Send("click AnchorBottomRight/ComboButton/ComboButton;tap");
                for (int i = 0; i < 450; i++)
                {
                    string frames = Send("frames 2");
                    Match gesture = Regex.Match(frames, "^(Up|Down|Left|Right)+$", RegexOptions.Multiline);
                    if (gesture.Success)
                    {
                        // a diagonal is one stroke (DownRight); a pattern strokes through each direction (LeftRight)
                        string id = gesture.Value;
                        bool diagonal = Regex.IsMatch(id, "^(Up|Down)(Left|Right)$");
                        Send("swipe " + (diagonal ? id : string.Join(",", Regex.Matches(id, "[A-Z][a-z]+").Select(m => m.Value))).ToLowerInvariant());
                    }
                    if (frames.Contains("Wrong Gesture") || frames.Contains("MISSION_COMPLETED"))
                    {
                        break;
                    }
                }
            }
        }
    }

    [Fact]
    public void BlocksSwipesAndAComboWinTheBattleThenTheNextIsWonByATaggedTeamAndLevelsUp()
    {
        using (LiveRun game = new LiveRun())
        {
            game.Send(ToFight);
            game.Win();
            string result = game.Send("wait 8;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 30;screen");
            string log = game.Log.ToString();
            Assert.Contains("Combo: Correct Gesture", log);
            Assert.Contains("Apply damage to enemy in Player Combo", log);
            Assert.Contains("PROG.MISSION_COMPLETED. story", log);
            Assert.Contains("ResultScreenVictory(Clone)/Right/Reward/SC/Amount text \"100\"", result);
            Assert.Contains("ResultScreenVictory(Clone)/Right/Reward/UnlockedHero/Name text \"Tydeus\"", result);
            Assert.DoesNotContain("Exception", log.Substring(log.IndexOf("> click FightButton")));
            // the combo's and the victory's camera paths each play through once
            Assert.Contains("Starting camera animation BundleData/Animations/Camera/Combos/Sword/c_cb@Combo1_Exec", log);
            Assert.Single(Regex.Matches(log, "Starting camera animation BundleData/Animations/Camera/Victory/c_ws@VictoryLoop\n"));

            // Tydeus joins the team; the second battle is fought by both, tagging from Hercules to Tydeus, and its XP
            // levels the player up
            string tagged = game.Send(ToMapWithTydeus + "click HeroSelection;frames 30;click Tap;frames 30;" +
                "click Fight;frames 150;click FightButton;frames 60;screen;click hero_tydeus_button;frames 90;screen");
            Assert.Contains("AnchorTop/PlayerName text \"Hercules\"", Screens.At(tagged, 1));
            Assert.Contains("AnchorLeft/hero_tydeus_button [button]", Screens.At(tagged, 1));
            Assert.Contains("AnchorTop/PlayerName text \"Tydeus\"", Screens.At(tagged, 2));
            game.Win();
            string levelUp = game.Send("wait 8;screen;click LevelUpPopUp(Clone)/Buttons/Yes;click ResultScreenVictory(Clone)/BottomRight/NextButton;" +
                "frames 200;screen");
            Assert.Contains("LevelUpPopUp(Clone)/Level text \"2\"", Screens.At(levelUp, 1));
            Assert.Contains("MainUITopBar(Clone)/AnchorTopLeft/Level text \"2\"", Screens.At(levelUp, 2));
        }
    }

    [Fact]
    public void TheBossBattlesSecondEnemyComesInWhenTheFirstFalls()
    {
        using (GameRun data = new GameRun())
        {
            // the debug menu's battle select opens the boss battle (the third story battle) straight away; the game's
            // god-mode setting keeps the new profile's hero standing through both enemies
            File.WriteAllText(Path.Combine(data.DataPath, "user_settings.xml"),
                "<settings><item><id>PlayerGodMode</id><value>True</value></item></settings>");
            using (LiveRun game = new LiveRun(data))
            {
                game.Send("frames 200;mouse 10 10;mouse 40 40;mouse 70 48;frames 120;click BattleSelectButton(Clone)#3;frames 200;" +
                    "click FightButton;frames 60");
                game.Win();
                string log = game.Log.ToString();
                int second = log.IndexOf("AnchorTop/EnemyName text \"Spearman\"");
                Assert.True(log.IndexOf("AnchorTop/EnemyName text \"Swordsman\"") < second);
                // the first enemy's fall did not end the battle: it goes on (won or timed out) against the second
                int won = log.IndexOf("PROG.MISSION_COMPLETED. story");
                Assert.True(won < 0 || second < won);
                Assert.Contains("feedbackScratch", log.Substring(second));
            }
        }
    }

    [Fact]
    public void ASwipeAlongTheParryHintParriesAndAnOppositeSwipeFails()
    {
        using (LiveRun game = new LiveRun())
        {
            game.Send(ToFight);
            // the hint arrow's turn, counter-clockwise from up: 0, 90, 180, 270 degrees
            string[] swipes = { "up", "left", "down", "right" };
            string answers = "";
            for (int i = 0; i < 300 && !answers.Contains("Parried!"); i++)
            {
                Match hint = Regex.Match(game.Send("frames 2;screen"), "ParryHintArrow sprite \"[^\"]*\"(?: rotation (\\d+))?\n");
                if (hint.Success)
                {
                    int along = (hint.Groups[1].Success ? int.Parse(hint.Groups[1].Value) : 0) / 90;
                    answers += game.Send("frames 20;swipe " + swipes[answers.Length == 0 ? (along + 2) % 4 : along] + ";frames 20;screen") + "|";
                }
            }
            Assert.Contains("feedbackParryFail/Label text \"Parry failed\"", answers.Substring(0, answers.IndexOf('|')));
            Assert.Contains("feedbackParrySucessful/Label text \"Parried!\"", answers);
        }
    }

    [Fact]
    public void TheDodgeButtonsDodgeTheEnemysAttack()
    {
        using (LiveRun game = new LiveRun())
        {
            game.Send(ToFight);
            string screens = "";
            for (int i = 0; i < 24 && !screens.Contains("Dodged!"); i++)
            {
                screens += game.Send("click DodgeButton" + (i % 2 == 0 ? "Left" : "Right") + ";hold 1;frames 20;screen");
            }
            Assert.Contains("feedbackDodgeSucessful/Label text \"Dodged!\"", screens);
        }
    }

    [Fact]
    public void BlockHeldThenPauseStopsTheClockResumeRestartsItAndQuitLeaves()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play(ToFight + "click BlockButton;hold 3;screen;click PauseButton;tap;screen;wait 3;screen;" +
                "click Resume;tap;wait 2;screen;click PauseButton;tap;click Quit;frames 60");
            string fight = output.Substring(output.IndexOf("> click FightButton"));
            Assert.Contains("feedbackBlockSucessful/Label text \"Blocked!\"", Screens.At(output, 1));
            string paused = Screens.At(output, 2);
            Assert.Contains("PausePanel(Clone)/Buttons/Resume [button]", paused);
            Assert.Equal(Timer(paused), Timer(Screens.At(output, 3)));
            string resumed = Screens.At(output, 4);
            Assert.DoesNotContain("PausePanel", resumed);
            Assert.True(int.Parse(Timer(resumed)) < int.Parse(Timer(paused)));
            Assert.Contains("PROG.MISSION_QUIT. story", fight);
            Assert.Contains("Created GameMode : WorldMap", fight);
            Assert.DoesNotContain("Exception", fight);
        }
    }

    // A device set to a comma-decimal language reads the fight data's decimals ("1.5") as written: the fight starts.
    [Fact]
    public void TheFirstFightStartsOnADeviceSetToFrench()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play(ToFight + "screen", culture: "fr_FR.UTF-8");
            Assert.Contains("CombatHUDPanel(Clone)/AnchorTop/EnemyName text \"Swordsman\"", output);
        }
    }
}
