// Job 18: the debug menu (drawn by DebugRenderer, clicked with the mouse) opens each debug mode's scene; Level Select
// lists the SceneData scenes, Battle Select the story and generic battles.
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
            System.Console.WriteLine(level);
            string battle = Open(1);
            System.Console.WriteLine(battle);
            foreach (int row in new[] { 2, 3, 4, 5 })
            {
                System.Console.WriteLine(Open(row));
            }
            Assert.True(false);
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
}
