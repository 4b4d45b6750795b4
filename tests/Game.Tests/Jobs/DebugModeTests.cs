// The debug menu (drawn by DebugRenderer, clicked with the mouse at its rows) opens the debug modes' scenes: Level
// Select lists the SceneData scenes, Battle Select the story and generic battles, Profile Select the debug profiles;
// the Combat menu's kill fells the enemy on stage.
using UnityEngine;
using Xunit;

[Collection("engine")]
public class DebugModeTests
{
    static void Click(float x, float y)
    {
        Input.SetMouse(new Vector3(x, y, 0f), true);
        EngineLoop.Step(1f / 30f);
        Input.SetMouse(new Vector3(x, y, 0f), false);
        EngineLoop.Step(1f / 30f);
    }

    static string Open(int modeRow)
    {
        Click(10f, 10f);
        Click(40f, 40f);
        Click(70f, 16f + 32f * modeRow);
        for (int i = 0; i < 120; i++)
        {
            EngineLoop.Step(1f / 30f);
        }
        return Main.Instance.CurrentGameMode.Mode + "\n" + UIScreenPrinter.Print();
    }

    [Fact]
    public void MenuOpensEachDebugMode()
    {
        InProcessGame.Boot();
        try
        {
            string level = Open(0);
            Assert.StartsWith("LevelSelect", level);
            Assert.Contains("label \"Labour1_Arena   FightScene\"", level);
            Assert.Contains("label \"Debug_BattleSelect   BattleSelect\"", level);
            string battle = Open(1);
            Assert.StartsWith("BattleSelect", battle);
            Assert.Contains("label \"story_gate   Labour1_Arena\"", battle);
            string profile = Open(2);
            Assert.StartsWith("DebugProfileSelect", profile);
            Assert.Contains("label \"NewPlayer   A fresh profile\"", profile);
        }
        finally
        {
            Main.Instance.LoadScene("worldmapScene");
            for (int i = 0; i < 120; i++)
            {
                EngineLoop.Step(1f / 30f);
            }
        }
    }

    [Fact]
    public void TheCombatMenusKillEndsTheFightWithTheEnemyOnStage()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play(FightTests.ToFight + "frames 30;mouse 10 10;mouse 40 8;mouse 70 16;frames 300");
            string killed = output.Substring(output.IndexOf("> mouse 70 16"));
            Assert.Contains("PROG.MISSION_COMPLETED. story", killed);
            Assert.DoesNotContain("Exception", killed);
        }
    }
}
