// Job 1: boot to the front end on a new profile, then start again on the profile the first start saved.
using System.IO;
using Xunit;

public class BootTests
{
    [Fact]
    public void NewProfileBootsToTheTopBarAndASecondStartLoadsTheSavedProfile()
    {
        using (GameRun game = new GameRun())
        {
            string first = game.Play("frames 200;screen");
            Assert.Contains("AnchorTopLeft/Level text \"1\"", first);
            Assert.Contains("AnchorTopRight/ValueHC text \"20\"", first);
            Assert.Contains("AnchorTopRight/ValueSC text \"500\"", first);
            Assert.Contains("BottomAnchorObjects/Next/NextButton [button]", first);
            Assert.Contains("Welcome_Tutorial", first);
            Assert.True(File.Exists(Path.Combine(game.DataPath, "auto.bin")));

            string second = game.Play("frames 200;screen");
            Assert.DoesNotContain("auto.bin' not found", second);
            Assert.DoesNotContain("Could not find file '" + Path.Combine(game.DataPath, "auto.bin"), second);
            Assert.DoesNotContain("Welcome_Tutorial", second);
            Assert.Contains("AnchorTopRight/ValueSC text \"500\"", second);
        }
    }
}
